/*
 * Displays and tracks one mission card. The target and reward come from a MissionData asset or
 * from saved data, and progress is read from Challenges.GetProgress and capped at the target.
 * Setup records the value shown last time, reads fresh progress and can animate the fill bar from
 * the old fraction to the new one. When the animation finds the target newly reached, it adds the
 * reward to Var.secondCurrency and to MissionScreen.pointsGained, starts the screen's coin effect,
 * swaps the card to its completed look and logs an analytics event. The complete flag stops a
 * reward from being granted twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class MissionObjectUI : MonoBehaviour {
	public Text missionDescription;
	public Text completionPercent;
	public Text rewardText;
	public Image gemIcon;

	public ChallengeType challenge;

	[HideInInspector]
	public double challangeCompleteValue;
	[HideInInspector]
	public double challangeCurrentValue;
	[HideInInspector]
	public double challangeOldValue;

	[HideInInspector]
	public bool complete;
	//DISTANCE SLIDER
	public RectTransform distanceFillArea;
	public RectTransform distanceSlider;
	public RectTransform maximumSlider;

	//DISPLAY MODE
	[Header("graphics")]
	public Image frame;
	public Sprite completeFrameSprite;
	public Sprite inProgressFrameSprite;
	public Image endButton;
	public Sprite completeEndBtnSprite;
	public Sprite inProgressEndBtnSprite;
	public GameObject fillBar;
	public Sprite inProgressBarSprite;
	public GameObject inProgressObjects;
	public GameObject completedObjects;

	[HideInInspector]
	public int reward;
	int missionNumber;

	/// <summary>
	/// The current value left by the last Setup or load becomes the old value, so the bar starts
	/// where it was last shown; fresh progress is then fetched and capped. A card whose old value
	/// already met the target is marked complete here without a reward, because BarAnim pays only
	/// cards not yet complete.
	/// </summary>
	public void Setup(int id, bool animate = true) {
		challangeOldValue = challangeCurrentValue;
		SetDistanceSlider((float)(challangeOldValue / challangeCompleteValue), distanceSlider);
		missionNumber = id;
		completionPercent.text = (challangeOldValue.ToString("F0") + "/" + challangeCompleteValue.ToString("F0"));
		rewardText.text = reward.ToString();
		challangeCurrentValue = System.Math.Min(challangeCompleteValue, Challenges.GetProgress(challenge));
		SetDistanceSlider(0, maximumSlider);
		if (challangeOldValue >= challangeCompleteValue) {
			complete = true;
		}
		if (animate)
			AnimateBar();
		SetCompletionState();
		missionDescription.text = Challenges.GetDescription(challenge, challangeCompleteValue);
	}

	public void AnimateBar() {
		completionPercent.text = (challangeCurrentValue.ToString("F0") + "/" + challangeCompleteValue.ToString("F0"));
		StartCoroutine(BarAnim((float)(challangeOldValue / challangeCompleteValue), Mathf.Clamp01((float)(challangeCurrentValue / challangeCompleteValue))));
	}

	IEnumerator BarAnim(float oldVal, float newVal) {
		SetDistanceSlider(oldVal, distanceSlider);
		SetDistanceSlider(oldVal, maximumSlider);
		yield return new WaitForSecondsRealtime(The.missionScreen.animTime);
		if (oldVal != newVal) {
			Audio.PlayClip(The.sound.getCrown, 1f);
		}
		float t = 0;
		while (t < 1f) {
			var lerpVal = Mathf.Lerp(oldVal, newVal, The.missionScreen.curve.Evaluate(t));
			SetDistanceSlider(lerpVal, maximumSlider);
			t += Time.unscaledDeltaTime / The.missionScreen.animTime;
			yield return null;
		}
		// Example: with target 50, progress 60 is capped to 50, so this branch fires; complete is
		// set first, so a later animation pays nothing.
		if (challangeCurrentValue >= challangeCompleteValue && !complete) {
			complete = true;
			Var.secondCurrency += (reward);
			The.missionScreen.pointsGained += reward;
			StartCoroutine(The.missionScreen.CoinFlyEffect(gemIcon.transform.position, reward));
			yield return new WaitForSecondsRealtime(2f);
			SetCompletionState();

			var values = new Dictionary<string, object> {
				{ "Set number", Var.missionsSeen },
				{ "Mission number", missionNumber.ToString() },
				{ "Mission objective", challenge.ToString() },
			};
			Analytics.CustomEvent("mission_completed", values);
		}

		if (The.gameLogic.gameState != GameState.MainMenu) {
			CheckAllComplete();
		}
	}

	/// <summary>
	/// Pulls the slider's right edge in from the fill area's right. With a width of 200, value 0
	/// gives -200 (empty), 0.25 gives -150 and 1 gives 0 (full).
	/// </summary>
	void SetDistanceSlider(float value, RectTransform slider) {
		slider.offsetMax = new Vector2(Mathf.Lerp(-distanceFillArea.rect.width, 0, value), 0);
	}

	void SetCompletionState() {
		if (complete) {
			frame.sprite = completeFrameSprite;
			endButton.sprite = completeEndBtnSprite;
			endButton.color = new Color(1, 1, 1, .25f);
		}
		else {
			frame.sprite = inProgressFrameSprite;
			endButton.sprite = inProgressEndBtnSprite;
			endButton.color = new Color(1, 1, 1, .5f);
		}
		completedObjects.SetActive(complete);
		inProgressObjects.SetActive(!complete);

		fillBar.SetActive(!complete);
	}

	void CheckAllComplete() {
		var allComplete = true;
		foreach (var m in The.missionScreen.missions) {
			if (!m.complete) {
				allComplete = false;
				break;
			}
		}

		// Checking activeSelf keeps the finish-line effects from firing again while the effect is
		// already showing.
		if (allComplete && !The.missionScreen.allCompleteEffect.activeSelf) {
			The.missionScreen.allCompleteEffect.SetActive(true);
			The.gameCamera.FinishlineEffects();
		}
	}

	public void SetNewMission(MissionData mission) {
		challenge = mission.misionType;
		challangeCompleteValue = mission.challangeCompleteValue;
		// Coin targets scale with the earnings multiplier, which is floored at 1. A target of 50
		// becomes 125 with multiplier 2.5 and stays 50 with multiplier 0.5.
		if (challenge == ChallengeType.CoinsFromFlips || challenge == ChallengeType.CoinsOnTrack || challenge == ChallengeType.CoinsTotal) {
			challangeCompleteValue = System.Math.Round(Mathf.Max(1, Var.GetEarningsMultiplier(Var.earningLevel)) * challangeCompleteValue);
		}
		challangeCurrentValue = (0);
		reward = mission.reward;
		complete = false;
	}

	public void LoadMission(MissionSaveData mission) {
		challenge = mission.challenge;
		challangeCompleteValue = mission.challangeCompleteValue;
		challangeCurrentValue = System.Math.Min(challangeCompleteValue, Challenges.GetProgress(challenge));
		complete = mission.complete;
		reward = mission.reward;
	}
}
