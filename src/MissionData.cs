/*
 * Asset holding one mission's challenge type, target value and gem reward.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Mission data")]
public class MissionData : ScriptableObject {
	public ChallengeType misionType = ChallengeType.TotalFlips;
	public float challangeCompleteValue = 50;
	public int reward = 10;
}
