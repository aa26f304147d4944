// Stand-in for the Unity engine (UnityEngine.EventSystems): the UI event types; plain, no raycasts.
using System;

namespace UnityEngine.EventSystems
{
	/// <summary> The base of the UI components. </summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour()
		{
		}

	}

	/// <summary> The scene's event system. It draws and raycasts nothing: whether the pointer is over a UI
	/// object is a flag that the host or a test sets. </summary>
	public class EventSystem : UIBehaviour
	{
		private static EventSystem s_Current;

		/// <summary> What IsPointerOverGameObject answers (set by the host or a test). </summary>
		public bool pointerOverGameObject;

		private GameObject m_CurrentSelected;

		public EventSystem()
		{
		}

		/// <summary> The enabled event system: the one set last if it is still enabled, else the first
		/// enabled one in the scene. </summary>
		public static EventSystem current
		{
			get
			{
				if (s_Current != null && s_Current.isActiveAndEnabled)
					return s_Current;
				foreach (EventSystem system in Object.FindObjectsOfType<EventSystem>())
				{
					if (system.isActiveAndEnabled)
					{
						s_Current = system;
						return system;
					}
				}
				return null;
			}
			set { s_Current = value; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			m_CurrentSelected = selected;
		}

		public bool IsPointerOverGameObject()
		{
			return pointerOverGameObject;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return pointerOverGameObject;
		}
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}
	}

	/// <summary> A touch or click as the event system passes it to handlers. </summary>
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}
}
