/*
 * Publishes the attached light's color times its intensity and the direction opposite its forward
 * axis as global shader vectors, once at Start, in edit mode too.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
[ExecuteInEditMode]
public class Sunlight : MonoBehaviour
{
	Light lightComp;

	void Start()
	{
		GetLightComponent();
		SetupShaderValues();
	}

	private void SetupShaderValues()
	{
		if (!lightComp) {
			return;
		}

		Color lightColor = lightComp.color;
		// Points back toward the light; w stays 0 below.
		Vector3 faceDir = transform.rotation * Vector3.back;

		Shader.SetGlobalVector("_SunlightColor", new Vector4(lightColor.r, lightColor.g, lightColor.b, 0) * lightComp.intensity);
		Shader.SetGlobalVector("_SunlightDirection", new Vector4(faceDir.x, faceDir.y, faceDir.z, 0));
	}

	private void GetLightComponent()
	{
		if (lightComp) {
			return;
		}
		lightComp = GetComponent<Light>();
	}
}
