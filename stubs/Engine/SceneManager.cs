// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager.LoadScene queues the scene's load, which
// the engine does at the end of the frame (Engine.LoadSceneNow: the scene is built again by its registered builder).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_Name;

		internal Scene(string name)
		{
			m_Name = name;
		}

		public string name
		{
			get { return m_Name; }
		}

		public int buildIndex
		{
			get { return Engine.SceneIndex(m_Name); }
		}
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Engine.QueueSceneLoad(sceneName);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			string name = Engine.SceneName(sceneBuildIndex);
			if (name == null)
			{
				Debug.LogError("Cannot load scene: Invalid scene index " + sceneBuildIndex);
				return;
			}
			Engine.QueueSceneLoad(name);
		}
	}
}
