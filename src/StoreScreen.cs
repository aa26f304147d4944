/*
 * Builds and runs the store menu: each Open picks a daily offer and the daily pager's start page,
 * then Refresh destroys earlier clones and clones the card template for the daily, gem, free and
 * remove-ads offers. Update fades the two page icons by the pager's horizontal position and nudges
 * it toward the nearer page once the pointer is released. The timed free-gems wait is measured
 * from a FileTime stored in PlayerPrefs under lastGemsTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreScreen : MenuScreen
{
	[Header("Store")]
	public RectTransform dailyOffersSection;
	public RectTransform gemsSection;
	public RectTransform freeOffersSection;
	public RectTransform adsOffersSection;

	public ScrollRect dailyScrollRect;
	public Image pageIconTemplate;

	public StoreCard storeCardTemplate;
	public Transform storeContentsHolder;
	public RectTransform dailyCardsHolder;
	public RectTransform coinCardsHolder;
	public RectTransform gemCardsHolder;
	public RectTransform freeCardsHolder;

	[Header("Data")]
	public OfferData removeAdsOffer;
	public OfferData[] dailyOffers;
	public OfferData[] dailyOffersSlot1;
	public OfferData[] dailyOffersSlot2;
	public OfferData[] regularOffers;

	[Header("Graphics")]
	public CardBackground[] cardBackgrounds;

	/// <summary>
	/// Page indicator clones; Refresh builds exactly two, and Update treats index 0 as the left
	/// page and any other index as the right.
	/// </summary>
	private List<Image> pageIcons = new List<Image>();
	List<StoreCard> generatedCards = new List<StoreCard>();

	[Serializable]
	public class CardBackground
	{
		[HideInInspector]
		public string Name;
		public CardColorType color;
		public Sprite backgroundSprite;
		public Sprite borderSprite;
	}

	private System.Random rnd;
	private OfferData dailyOffer;

	public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
	{
		base.Open(useAnimation, setPreviousMenu);
		transform.Find("ScrollView/Contents/Gems").gameObject.SetActive(false);
        transform.Find("Title").GetComponent<Text>().text = "商  品";
        transform.Find("ScrollView/Contents/DailyOffers/Title").GetComponent<Text>().text = "精 品";
        transform.Find("ScrollView/Contents/FreeOffers/Title").GetComponent<Text>().text = "免 费";
        storeCardTemplate.transform.Find("BuyButton/FreeButton/Text").GetComponent<Text>().text = "领取";
        storeCardTemplate.transform.Find("BuyButton/WatchAdButton/Text").GetComponent<Text>().text = "观看";
        storeCardTemplate.transform.Find("Contents/OverlayObjects/TryButton/Text").GetComponent<Text>().text = "观看";

        pageIconTemplate.gameObject.SetActive(false);
		storeCardTemplate.gameObject.SetActive(false);

		// Must run before Refresh, which reads dailyOffer to decide whether the daily section is
		// shown.
		RandomizeDailyOffers();

		// Opens the daily pager on the left or right page with even odds and clears leftover
		// scroll momentum.
		dailyScrollRect.normalizedPosition = Vector2.zero;
		if (UnityEngine.Random.value > 0.5f) {
			dailyScrollRect.normalizedPosition = new Vector2(1f, 0f);
		}
		dailyScrollRect.velocity = Vector2.zero;
		
		The.guiControl.HideProgressBar();

        Refresh();
	}

	void Update()
	{
		// Icon 0 is opaque at x = 0 and icon 1 at x = 1; at x = 0.25, icon 0 gets alpha 0.3 + 0.7
		// × 0.75 = 0.825 and icon 1 gets 0.475.
		for (int i = 0, count = pageIcons.Count; i < count; i++) {
			float pos = 0;
			if (i == 0) {
				pos = 1f - dailyScrollRect.normalizedPosition.x;
			} else {
				pos = dailyScrollRect.normalizedPosition.x;
			}
			Color col = Color.white;
			col.a = Mathf.Lerp(0.3f, 1f, pos);
			pageIcons[i].color = col;
		}

		// Releasing the pointer between pages pushes toward the nearer one: below 0.5 a positive
		// content velocity drives x toward 0, above 0.5 a negative one toward 1, adding 3000 per
		// second of frame time; exactly 0, 0.5 or 1 gets no push.
		if (!Input.GetMouseButton(0)) {
			if (dailyScrollRect.normalizedPosition.x < 0.5f && dailyScrollRect.normalizedPosition.x > 0f) {
				dailyScrollRect.velocity += new Vector2(3000f * Time.deltaTime, 0f);
			} else if (dailyScrollRect.normalizedPosition.x > 0.5f && dailyScrollRect.normalizedPosition.x < 1f) {
				dailyScrollRect.velocity += new Vector2(-3000f * Time.deltaTime, 0f);
			}
		}
	}

	public override void Close(bool useAnimation = true)
	{
		base.Close(useAnimation);
	}

	public void Refresh(bool refreshRandoms = false)
	{
		// daily offers
		rnd = new System.Random(Var.lastDay);
		foreach (StoreCard c in generatedCards) {
			Destroy(c.gameObject);
		}
		generatedCards.Clear();
		foreach (Image i in pageIcons) {
			Destroy(i.gameObject);
		}
		pageIcons.Clear();

		if (dailyOffer != null) {
			dailyOffersSection.gameObject.SetActive(true);
			GenerateCard(storeCardTemplate, dailyOffer, CardColorType.Purple, 1, false, dailyCardsHolder, StoreCard.Design.Wide, StoreCard.ButtonType.Normal);
		} else {
			dailyOffersSection.gameObject.SetActive(false);
		}

		for (int i = 0; i < 2; i++) {
			Image pageIcon = Instantiate(pageIconTemplate, pageIconTemplate.transform.parent);
			pageIcon.transform.localPosition = Vector3.zero;
			pageIcon.transform.localScale = Vector3.one;
			pageIcon.gameObject.SetActive(true);
			pageIcon.gameObject.name = "Page" + (i + 1);
			pageIcons.Add(pageIcon);
		}

		// gem offers
		for (int i = 0; i < 3; i++) {
			CardColorType color = CardColorType.Blue;
			bool popular = false;
			if (i == 2) {
				color = CardColorType.Gold;
				popular = true;
			}
			// Needs at least three regular offers; the third is drawn gold and marked popular, the
			// first two blue.
			GenerateCard(storeCardTemplate, regularOffers[i], color, i, popular, gemCardsHolder, StoreCard.Design.Small, StoreCard.ButtonType.Normal);
		}

		// ad-based offers
		if (Var.gemsForAdsToday < Var.gemsForAdsDayMax) {
			OfferData data = ScriptableObject.CreateInstance<OfferData>();
			data.gems = Var.gemsForAd;
			data.buttonType = StoreCard.ButtonType.WatchAd;
			GenerateCard(storeCardTemplate, data, CardColorType.Purple, 1, false, freeCardsHolder, StoreCard.Design.Small, StoreCard.ButtonType.Free);
		}

		OfferData data2 = ScriptableObject.CreateInstance<OfferData>();
		data2.gems = Var.gemsForTime;
		data2.buttonType = StoreCard.ButtonType.Free;
		data2.timedOffer = true;
		data2.offerWaitTimeHours = Var.freeGemsWaitTime;
		GenerateCard(storeCardTemplate, data2, CardColorType.Purple, 1, false, freeCardsHolder, StoreCard.Design.Small, StoreCard.ButtonType.Free);

		if (Var.adsEnabled) {
			GenerateCard(storeCardTemplate, removeAdsOffer, CardColorType.Purple, 1, false, freeCardsHolder, StoreCard.Design.Small, StoreCard.ButtonType.Free);
		}
		
		for (int i = 0; i < 20; i++) {
			// Rebuilds the screen layout immediately, repeatedly, so the fresh clones are sized
			// and placed before display.
			LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
		}
	}

	private void GenerateCard(StoreCard cardTemplate, OfferData data, CardColorType colorType, int level, bool popular, RectTransform holder, StoreCard.Design design, StoreCard.ButtonType buttonType)
	{
		StoreCard newCard = Instantiate(cardTemplate, holder);
		newCard.transform.localPosition = Vector3.zero;
		newCard.transform.localScale = Vector3.one;

		newCard.buttonType = data.buttonType;
		// A skin offer whose skin is not named "Duck" is bought with gems; any other offer keeps
		// the button type stored in its data.
		if (data.skin && data.skin.name != "Duck")
			newCard.buttonType = StoreCard.ButtonType.BuyWithGems;
		else
			newCard.buttonType = data.buttonType;

		newCard.design = design;
		newCard.data = data;
		newCard.level = level;
		newCard.isPopular = popular;
		newCard.colorType = colorType;
		newCard.gameObject.SetActive(true);
		// Fields are set before the card is activated and refreshed, and the clone is recorded so
		// the next Refresh destroys it.
		newCard.Refresh();

		generatedCards.Add(newCard);
	}

	public float TimedGemsWaitTimeHours()
	{
		// Returns hours since the stored FileTime, capped at 24; a timestamp saved two hours ago
		// gives 72,000,000,000 ticks, 7200 seconds, so 2.
		long lastGemsTime = Int64.Parse(PlayerPrefs.GetString("lastGemsTime", "-1"));

		// With no stored value, a timestamp backdated by three hours fifty-seven minutes is saved
		// and -1 is returned for this call only.
		if (lastGemsTime == -1) {
			PlayerPrefs.SetString("lastGemsTime", DateTime.Now.Subtract(new System.TimeSpan(3, 57, 00)).ToFileTime().ToString());
			Var.SaveData();
			return -1;
		}

		float seconds = (DateTime.Now.ToFileTime() - lastGemsTime) / TimeSpan.TicksPerSecond; //Divide by 10,000,000 to get seconds. Windows FileTime is measured at 100ns or 10^-7, so there are 10^7 ticks per second
		float clampedHours = Mathf.Min(24f, seconds / 3600f);

		return clampedHours;
	}

	public void SetGemTime()
	{
		PlayerPrefs.SetString("lastGemsTime", DateTime.Now.ToFileTime().ToString());
		Var.SaveData();
	}

	public static bool shouldRefreshBoatOffer = true;

	private void RandomizeDailyOffers()
	{
		// When another class has cleared the flag, the current daily offer is kept for this one
		// open; the flag is then set back so the next open picks again.
		if (shouldRefreshBoatOffer) {
			List<OfferData> available = new List<OfferData>();
			foreach (OfferData o in dailyOffers) {
				// Only offers whose IsAvailable returns true are candidates; with none, dailyOffer
				// becomes null and Refresh hides the section.
				if (o.IsAvailable())
					available.Add(o);
			}
			if (available.Count > 0)
				dailyOffer = available[UnityEngine.Random.Range(0, available.Count)];
			else
				dailyOffer = null;
		}
		StoreScreen.shouldRefreshBoatOffer = true;
	}

	private void OnValidate()
	{
		if (!Application.isPlaying) {
			for (int i = 0, j = cardBackgrounds.Length; i < j; i++) {
				cardBackgrounds[i].Name = cardBackgrounds[i].color.ToString();
			}
		}
	}
}
