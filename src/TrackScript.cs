/*
 * Drives one track piece: at Start it joins generateTrack's water list if marked as water, may
 * static-batch, takes the level water material, and may reveal one mystery box late in a run. Each
 * LateUpdate destroys it once its farthest end point is destroyDist behind the camera, or else
 * raises its wave as the player nears.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackScript : MonoBehaviour
{
	public enum pieceType
	{
		Jump,
		Obstacle,
		Finishline
	}

	public pieceType Type;
	public bool batchMeshes = true;
	public bool isWater;
	public Transform endPoint;
	public Transform finishSpawnPoint;
	public Transform rampSpawnPoint;
	public int buffersNeeded;
	public bool raiseWave;
	public MeshRenderer rend;
	public MeshCollider meshCollider;
	public bool isTransition;
	private bool startedSkyChange;
	private float destroyDist = 40f;
	private float waveHeight;

	[HideInInspector]
	public bool lowerWave = false;

	internal List<Transform> endPoints = new List<Transform>();
	public MysteryBox[] mysteryBoxes;

	float endZ;

	void Start()
	{
		if (isWater) {
			The.generateTrack.waterPieces.Add(this);
		}
		if (batchMeshes) {
			StaticBatchingUtility.Combine(gameObject);
		}
		if (rend && Type != pieceType.Finishline) {
			rend.material = The.generateTrack.currentlevel.waterMaterial;
		}

		endZ = endPoint.position.z;

		if (mysteryBoxes.Length > 0) {
			foreach (MysteryBox m in mysteryBoxes) {
				m.gameObject.SetActive(false);
			}
			// Progress is the player's fraction of the level; with start 100, length 1000 and
			// player at 850 it is 0.75, past the 0.7 threshold.
			float progress = Mathf.Clamp01((The.player.transform.position.z - Var.levelDistanceStart) / (float) Var.levelCompleteDistance);

			if (Var.mysteryBoxRun && !Var.mysteryBoxSpawned) {
				// Finish-line pieces always qualify, others with 40% odds; setting
				// mysteryBoxSpawned limits this to one box per run.
				if (name.Contains("WaterPiece_Finishline") || Random.value > 0.6f) {
					if (Var.tutorialCompleted && progress > 0.7f ) {
						Var.mysteryBoxSpawned = true;
						mysteryBoxes[Random.Range(0, mysteryBoxes.Length)].gameObject.SetActive(true);
					}
				}
			}
		}
	}

	void LateUpdate()
	{
		float playerZ = The.player.transform.position.z;

		// endZ is reset each frame, then raised to the farthest of any extra end points.
		endZ = endPoint.position.z;
		//find endpoint that is furthest away
		if (endPoints.Count > 0) {
			foreach (Transform t in endPoints) {
				if (t.position.z > endZ) {
					endZ = t.position.z;
				}
			}
		}


		if (endZ + destroyDist < The.gameCamera.transform.position.z && Var.tutorialCompleted) {
			Destroy(gameObject);
		} else if (raiseWave && rend && meshCollider && waveHeight < 1f) {
			float playerZPos = The.player.transform.position.z;
			if (Mathf.Abs(transform.position.z - playerZPos) < 50f) {

				// Height goes from 0 at 50 ahead of the player to 1 level with it; 25 ahead gives
				// 0.5, and it only ever rises.
				float newHeight = Mathf.InverseLerp(playerZPos + 50, playerZPos, transform.position.z);
				if (!Var.tutorialCompleted) {
					newHeight = Mathf.Lerp(waveHeight, Mathf.InverseLerp(playerZPos + 50, playerZPos, transform.position.z), Time.deltaTime * 5);
				}
				if (newHeight > waveHeight) {
					waveHeight = newHeight;
				}
			}
			if (lowerWave) {
				rend.material.SetFloat("_Height", 0);
				waveHeight = 0f;
			} else {
				rend.material.SetFloat("_Height", waveHeight);
			}
			meshCollider.transform.localScale = new Vector3(1f, waveHeight, 1f);
		}
	}

	private void OnDestroy()
	{
		if (isWater) {
			The.generateTrack.waterPieces.Remove(this);
		}
	}
}
