/*
 * Makes an object trail its parent's rotation, easing toward it each physics step at a rate set by
 * stiffness.
 */
using UnityEngine;

public class JiggleObject : MonoBehaviour {
	Quaternion rotation;
	public float stiffness = 15;

	void Start () {
		rotation = transform.rotation;
	}

	void FixedUpdate () {
		rotation = Quaternion.Lerp (rotation, transform.parent.rotation, stiffness*Time.deltaTime);
		transform.rotation = rotation;
	}
}
