// Stand-in for the Unity engine (UnityEngine.Camera's matrices): the view and projection matrices as the engine builds them.
using System;

namespace UnityEngine
{
	internal static class CameraMatrices
	{
		/// <summary> World to camera space: the inverse of the camera's transform, with z turned round
		/// (camera space looks down -z, the engine's OpenGL convention). </summary>
		internal static Matrix4x4 WorldToCamera(Transform transform)
		{
			return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix;
		}

		/// <summary> The camera's projection, perspective or orthographic. </summary>
		internal static Matrix4x4 Projection(Camera camera)
		{
			if (camera.orthographic)
			{
				float halfHeight = camera.orthographicSize;
				float halfWidth = halfHeight * camera.aspect;
				return Matrix4x4.Ortho(-halfWidth, halfWidth, -halfHeight, halfHeight, camera.nearClipPlane, camera.farClipPlane);
			}
			return Matrix4x4.Perspective(camera.fieldOfView, camera.aspect, camera.nearClipPlane, camera.farClipPlane);
		}
	}
}
