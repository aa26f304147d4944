/*
 * Runs the daily missions screen over three MissionObjectUI cards. CheckNewMissions uses the day
 * of year to choose between a fresh set from SetMissions and the saved set. Open either refreshes
 * and animates the cards or, after a run, plays their progress updates one after another. A
 * countdown coroutine shows the time left in the day and refreshes the cards itself once the day
 * changes. Cards start CoinFlyEffect when they grant a reward, and it counts the currency display
 * up by pointsGained.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rennotra.Math;
using DateTime = System.DateTime;

public class MissionScreen : MenuScreen {
	public Text titleText;
	public Text bottomText;
	public Button backButton;

	public Button closeButton;
	public Text closeButtonText;

	public AnimationCurve curve;

	/// <summary>
	/// Filled by GenerateMissions with three cards; LoadMissions and SetMissions index 0 to 2
	/// directly, so GenerateMissions must run first.
	/// </summary>
	internal List<MissionObjectUI> missions = new List<MissionObjectUI>();
	public MissionObjectUI missionTemplate;
	public RectTransform missionHolder;

	public GameObject allCompleteEffect;

	[HideInInspector]
	public int pointsGained;

	[HideInInspector]
	public bool needsBack;
	Coroutine incrementTimerCoroutine;
	internal float animTime = 0.25f;
	public override void Awake() {
		missionTemplate.gameObject.SetActive(false);
		base.Awake();
	}

	/// <summary>
	/// Missions change only after the tutorial is done. A day of year different from the stored
	/// one, or no set seen yet, picks a new set; otherwise the saved set is reloaded.
	/// </summary>
	public void CheckNewMissions() {
		int day = DateTime.Now.DayOfYear;
		if (Var.tutorialCompleted) {
			if (day != Var.missionDate || Var.missionsSeen == 0) {
				Var.missionDate = day;
				SetMissions();
			}
			else {
				LoadMissions();
			}
		}
	}

	public void LoadMissions() {
		CurrentMissions saveMissions = Var.LoadMissionData();
		// With no saved data the count restarts at 0 and a set is chosen without saving, so the
		// next check on the same day still finds 0 and chooses and saves a set.
		if (saveMissions == null) {
			Var.missionsSeen = 0;
			SetMissions(false);
		}
		else {
			for (int i = 0; i < 3; i++) {
				MissionSaveData saveMission = saveMissions.missions[i];
				missions[i].LoadMission(saveMission);
			}
		}
	}

	/// <summary>
	/// Each difficulty follows its array in order while missionsSeen is inside it, then picks at
	/// random. With five easy missions, set 2 uses easyMissions[2] and set 7 a random one. Saving
	/// raises missionsSeen after the choice, so the next set moves one step on.
	/// </summary>
	public void SetMissions(bool save = true) {
		Challenges.ResetChallenges();

		if (Var.missionsSeen < The.gameLogic.easyMissions.Length) {
			missions[0].SetNewMission(The.gameLogic.easyMissions[Var.missionsSeen]);
		}
		else {
			missions[0].SetNewMission(The.gameLogic.easyMissions[UnityEngine.Random.Range(0, The.gameLogic.easyMissions.Length)]);
		}

		if (Var.missionsSeen < The.gameLogic.mediumMissions.Length) {
			missions[1].SetNewMission(The.gameLogic.mediumMissions[Var.missionsSeen]);
		}
		else {
			missions[1].SetNewMission(The.gameLogic.mediumMissions[UnityEngine.Random.Range(0, The.gameLogic.mediumMissions.Length)]);
		}

		if (Var.missionsSeen < The.gameLogic.hardMissions.Length) {
			missions[2].SetNewMission(The.gameLogic.hardMissions[Var.missionsSeen]);
		}
		else {
			missions[2].SetNewMission(The.gameLogic.hardMissions[UnityEngine.Random.Range(0, The.gameLogic.hardMissions.Length)]);
		}
		if (save) {
			Var.missionsSeen++;
			Var.SaveData();
			Var.SaveMissionData();
		}
	}

	public override void Open(bool useAnimation = true, bool setPreviousMenu = true) {
		base.Open(useAnimation, setPreviousMenu);
		The.guiControl.RefreshCurrency();
		The.guiControl.HideProgressBar();
		The.guiControl.UnhideCurrency();
		// In the main menu the cards are refreshed and animated at once. After a run they are set
		// up without animation, and MissionUpdateSequence animates them in turn and shows the
		// close button only at its end.
		if (The.gameLogic.gameState == GameState.MainMenu) {
			backButton.gameObject.SetActive(needsBack);
			closeButton.gameObject.SetActive(true);
			HardRefresh();
			closeButton.gameObject.SetActive(true);
			closeButtonText.text = "确   定";
			closeButton.animator.Play("Idle");
			titleText.text = ("每日任务");
		}
		else {
			backButton.gameObject.SetActive(false);
			closeButton.gameObject.SetActive(false);

			closeButtonText.text = "继   续";
			for (int i = 0; i < missions.Count; i++) {
				missions[i].Setup(i + 1, false);
			}
			StartCoroutine(MissionUpdateSequence());
			titleText.text = ("每日任务");
		}
		incrementTimerCoroutine = StartCoroutine(IncrementTimer());
	}

	public override void Close(bool useAnimation = true) {
		base.Close(useAnimation);
		if (incrementTimerCoroutine != null) {
			StopCoroutine(incrementTimerCoroutine);
		}
		if (The.gameLogic.gameState == GameState.MainMenu)
			The.guiControl.UnhideProgressBar();
	}

	public override void Back() {
		base.Back();
		The.guiControl.mainScreen.Open();
	}

	public bool AllMissionsComplete() {
		bool allComplete = true;
		foreach (var m in missions) {
			if (m.challangeCurrentValue < m.challangeCompleteValue) {
				allComplete = false;
				break;
			}
		}
		return allComplete;
	}

	void HardRefresh() {
		CheckNewMissions();
		for (int i = 0; i < missions.Count; i++) {
			missions[i].Setup(i + 1, true);
		}
	}

	IEnumerator MissionUpdateSequence() {
		bool valuesChanged = false;
		foreach (var m in missions) {
			if (m.challangeCurrentValue > m.challangeOldValue) {
				valuesChanged = true;
			}
		}
		yield return new WaitForSecondsRealtime(.1f);
		if (valuesChanged) {
			foreach (var m in missions) {
				if (m.challangeCurrentValue > m.challangeOldValue) {
					m.AnimateBar();
					// A bar that reaches its target gets a longer pause, so its reward effect
					// plays before the next bar starts.
					if (m.challangeCurrentValue >= m.challangeCompleteValue) {
						yield return new WaitForSecondsRealtime(animTime + 1.5f);
					}
					else {
						yield return new WaitForSecondsRealtime(animTime + .2f);
					}
				}
			}
			yield return new WaitForSecondsRealtime(.1f);
		}
		closeButton.gameObject.SetActive(true);
	}

	IEnumerator IncrementTimer() {
		// Counts down to 23:59:59 today, updating each real second; at 22:30:00 it shows 01:29:59.
		// After that moment nothing is written until the day of year changes. The screen then
		// refreshes to the new day's missions and the timer starts again.
		DateTime newMissionDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
		int initialDay = DateTime.Now.DayOfYear;
		while (true) {
			var date = DateTime.Now;
			if (newMissionDate > date) {
				bottomText.text = "新任务 " + newMissionDate.Subtract(DateTime.Now).Hours.ToString("00") + ":" + newMissionDate.Subtract(DateTime.Now).Minutes.ToString("00") + ":" + newMissionDate.Subtract(DateTime.Now).Seconds.ToString("00");
			}
			else {
				if (DateTime.Now.DayOfYear != initialDay) {
					break;
				}
			}
			yield return new WaitForSecondsRealtime(1f);
		}
		backButton.interactable = false;
		closeButton.interactable = false;
		bottomText.text = "新任务!";
		anim.SetTrigger("Refresh");
		yield return new WaitForSecondsRealtime(.5f);
		HardRefresh();
		yield return new WaitForSecondsRealtime(.5f);
		incrementTimerCoroutine = StartCoroutine(IncrementTimer());
		backButton.interactable = true;
		closeButton.interactable = true;
	}

	public IEnumerator CoinFlyEffect(Vector3 pos, int pointsToAdd) {
		Audio.PlayClip(The.sound.coinExplosion, 1f);
		// Up to 15 particles, fewer for smaller rewards. Each flies out at speed 4 to 8, turned
		// toward negative z at three times the speed, with 0 to 14 added upward.
		for (int i = 0; i < Mathf.Min(15, pointsToAdd); i++) {
			var particle = The.guiControl.CreateCurrencyParticle(pos, The.guiControl.SecondaryCurrencyImage.transform, CurrencyType.Secondary);
			particle.velocity = UnityEngine.Random.insideUnitSphere.normalized * UnityEngine.Random.Range(4, 9);
			particle.velocity.z = -Mathf.Abs(particle.velocity.z);
			particle.velocity.z *= 3;
			particle.velocity.y += UnityEngine.Random.Range(0, 15);
		}

		yield return new WaitForSecondsRealtime(1);
		var t = 0f;
		while (t < 1f) {
			t += Time.unscaledDeltaTime / .5f;
			// The currency text counts up over half a second, from the total before this screen's
			// gains to the current total.
			var lerpTarg = System.Math.Round(Mathf.Lerp((Var.secondCurrency - pointsGained), (Var.secondCurrency), t));
			The.guiControl.secondaryCurrencyText.text = (Math.GetNumberWithSuffix(lerpTarg, shortened: false, suffix: Var.suffixSize));
			yield return null;
		}
		The.guiControl.RefreshCurrency();
	}

	public void GenerateMissions() {
		foreach (var m in missions) {
			Destroy(m.gameObject);
		}

		missions.Clear();

		// Copies are made from the template that Awake hid and are switched on; the loop above
		// removes cards left from an earlier call.
		for (int i = 0; i < 3; i++) {
			var new_object = Instantiate(missionTemplate, missionTemplate.transform.position, Quaternion.identity);
			new_object.transform.SetParent(missionHolder);
			new_object.transform.localScale = Vector3.one;
			new_object.gameObject.SetActive(true);
			missions.Add(new_object);
		}
	}
}
