/*
 * Collectible box whose model is rebuilt as a child on Awake, in the editor too. Collecting it
 * raises the lucky-find counters, sets a flag, plays a sound and destroys the box.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MysteryBox : Item {
	public GameObject boxObject;
	public GameObject createdObject;

	private void Awake() {
		foreach (Transform child in transform) {
			DestroyImmediate(child.gameObject);
		}
		if (createdObject == null) {
			createdObject = Instantiate(boxObject, transform);
			createdObject.transform.localPosition = Vector3.zero;
		}
	}

	public override void Collect() {
		Var.luckyFindCount += 1;
		Var.luckyFindCountTotal += 1;
		Var.mysteryBoxCollected = true;
		Audio.PlayClip(The.sound.luckyFindCollect, 1f);
		var ge = Instantiate(collectEffect, The.player.transform.position, Quaternion.identity);
		ge.transform.SetParent(The.player.transform);
		Destroy(gameObject);
	}
}
