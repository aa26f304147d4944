/*
 * A ramp that launches each pawn once. It sets the pawn's vertical speed from its current speed,
 * the ramp's height and, for the player, how close to the center it hit. It also plays a sound,
 * counts the player's ramp jumps and tints its arrows every frame. After the tutorial, it removes
 * itself once its end point is behind the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpRamp : MonoBehaviour {
	public Transform direction;
	public Transform endPoint;
	public static float jumpBoostMultiplier = 1;
	private bool coinsGenerated;
	[HideInInspector] public float pushMultiplier = 1f;
	public float width = 3f;
	public Color arrowColor = Color.white;

	[Header("Arrows")]
	public MeshRenderer[] arrows;

	List<Pawn> pawnsUsed = new List<Pawn>();


	void Start () {
		// pushMultiplier is half the renderer's world height, so a taller ramp launches harder.
		// width drives the player's off-center falloff in Use.
		pushMultiplier = GetComponent<MeshRenderer>().bounds.size.y / 2;
		width = GetComponent<MeshRenderer>().bounds.size.x;
	}
	
	void Update () {
		if(endPoint && Var.tutorialCompleted) {
			if(endPoint.position.z < The.gameCamera.transform.position.z) {
				Destroy(gameObject);
			}
		}

		if(arrows.Length > 0) {
			foreach(MeshRenderer arrow in arrows) {
				arrow.material.SetColor("_ColorMult", arrowColor);
			}
		}


	}

	public void Use(Pawn pawn) {
		// pawnsUsed is only ever added to, so each pawn gets one push per ramp.
		if(pawnsUsed.Contains(pawn)) {
			return;
		}

		pawnsUsed.Add(pawn);

		float distanceMultiplier = 1;
		if (pawn is PlayerControl) {
			// The push is full at the center and falls to 30% at 0.4 of the width off center. For
			// example, with width 3 and an offset of 0.6, 0.6/1.2 gives 0.5, so the multiplier is
			// 0.65.
			distanceMultiplier = Mathf.Lerp (1, .3f, Mathf.Clamp01 (Mathf.Abs(transform.position.x - pawn.transform.position.x) / (.4f*width)));
		}
		float magnitude = pawn.rb.velocity.magnitude;
		Vector3 vel = direction.rotation * new Vector3(0, 0, 1);
		// The forward vector is stretched by the ramp's local scale before normalizing, so the
		// launch angle follows the ramp's proportions.
		vel.y *= transform.localScale.z;
		vel.z *= transform.localScale.x;
		vel = vel.normalized * magnitude * pushMultiplier*distanceMultiplier*JumpRamp.jumpBoostMultiplier;


		pawn.rampJump = true;


		GameSound snd = Audio.PlayClipAt(The.sound.jumpRamp, pawn.transform.position, 1, 1, true);
		if (snd) {
			snd.source.minDistance = 5;
		}

		if (pawn is PlayerControl) {
			// Only vel.y is applied. The player keeps its own x and z speed, while other pawns
			// lose their sideways speed.
			pawn.rb.velocity = new Vector3(pawn.rb.velocity.x, vel.y, pawn.rb.velocity.z);
			Var.rampJumps += 1;
			Var.rampJumpsTotal += 1;
			Debug.Log("Total" + vel + " Vel mag: " + magnitude + " push multiplier: " + pushMultiplier + " distance to center: " + distanceMultiplier + " jump boost: " + JumpRamp.jumpBoostMultiplier);

		}
		else {
			pawn.rb.velocity = new Vector3(0, vel.y, pawn.rb.velocity.z);
		}



	}

	void OnDrawGizmos () {
		Gizmos.color = Color.cyan;
		Gizmos.DrawCube(transform.position, new Vector3(width*transform.lossyScale.y,.2f,.2f));
	}
}
