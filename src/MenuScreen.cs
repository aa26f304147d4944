/*
 * Shows and hides UI menu screens: opening activates the object, plays a sound and sets the
 * Animator "Open" trigger, and closing sets "Close" and deactivates the object after
 * closeDuration. Static members hold the screens gathered by SetupMenuScreens, which must run
 * before any static method that loops over them, plus the active screen and the current menu. When
 * the target's closePreviousMenu is set, the static Open closes every other open screen, and with
 * autoOrder it records the previous menu so Back and OpenPrevious can return to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(RectTransform))]
public class MenuScreen : MonoBehaviour {

	/// <summary>
	/// Set by any Open and cleared by any Close, unlike currentMenu, which only autoOrder opens and
	/// TestWhipeCurrentMenu change.
	/// </summary>
	public static MenuScreen activeScreen;
	public bool autoOpen;
	public bool closePreviousMenu = true;		// when opened
	public bool autoOrder = true;

	public bool resetAlphaOnOpen = true;

	[Header ("Contents")]
	public Text title;
	public Text description;

	[Header ("Navigation")]
	public Selectable defaultSelectable;
	public MenuScreen previousMenu;

	[Header ("Animation")]
	public Animator anim;
	public float closeDuration = 0.24f;
	private Coroutine closingCoroutine;

	[Header ("Audio")]
	public AudioClip openSound;
	public AudioClip closeSound;
	public static MenuScreen currentMenu;
	
	internal bool open;
	internal CanvasGroup canvasGroup;

	/// <summary>
	/// Includes inactive screens; stays null until SetupMenuScreens runs.
	/// </summary>
	public static MenuScreen[] screens;

	public virtual void Awake ()
	{
		FindComponents ();
	}

	// Use this for initialization
	public virtual void Start () {
        // These child paths are the main menu's. It hides two holders and overwrites the listed
        // labels with fixed text.
        if (this is MainMenu)
        {
            transform.Find("Buttons/LeaderboardHolder").gameObject.SetActive(false);
            transform.Find("Buttons/StoreButtonHolder").gameObject.SetActive(false);
            transform.Find("Buttons/MissionButtonHolder/Contents/Text").GetComponent<Text>().text = "任务";
            transform.Find("Buttons/StoreButtonHolder/Contents/Text").GetComponent<Text>().text = "商店";
            transform.Find("Buttons/ShipButtonHolder/Contents/Text").GetComponent<Text>().text = "船舰";
            transform.Find("UpgradesPanel/Earnings/Title").GetComponent<Text>().text = "金币加成";
            transform.Find("UpgradesPanel/Boost/Title").GetComponent<Text>().text = "速度加成";
            transform.Find("ingame tutorial/Line/Text").GetComponent<Text>().text = "点击开始";
            transform.Find("BoosterButtonHolder/Contents/Text").GetComponent<Text>().text = "安全竞赛";
        }
        
		if (autoOpen)
		{
			Open (true);
		}
	}

	void FindComponents ()
	{
		if (!anim)
			anim = GetComponent <Animator> ();

		if (!canvasGroup)
			canvasGroup = GetComponent <CanvasGroup> ();
	}

	public virtual void Confirm ()
	{

	}

	public virtual void Cancel ()
	{

	}

	public void SetCurrent ()
	{
		activeScreen = this;
	}

	public virtual void SetCurrent (string menuName)
	{
		activeScreen = GetByName (menuName);
	}

	public virtual void SetCurrent (MenuScreen targetMenu)
	{
		activeScreen = targetMenu;
	}

	public virtual void Open (bool useAnimation = true, bool setPreviousMenu = true)
	{
		// Opening a screen that is already open repeats no sound, trigger or navigation change.
		if (open)
			return;

		gameObject.SetActive (true);
		open = true;
		activeScreen = this;

		// set default selection

		if (defaultSelectable)
			defaultSelectable.Select ();

		// play sound

		if (openSound)
			Audio.PlayClip (openSound, 1);

		// open

		FindComponents ();

		if (canvasGroup && resetAlphaOnOpen)
			canvasGroup.alpha = 0;

		if (useAnimation && anim)
			anim.SetTrigger ("Open");

		// auto setup controls controls

		if (autoOrder)
		{
			// Back passes false, so reopening the previous screen keeps its own previousMenu
			// instead of pointing it at the screen being left.
			if (setPreviousMenu)
				previousMenu = currentMenu;
			currentMenu = this;
		}
	}

	public virtual void Close (bool useAnimation = true)
	{
		// An inactive object can't start the closing coroutine, so such a screen is left as it is.
		if (!open || !gameObject.activeInHierarchy)
			return;

		if (closingCoroutine != null)
			StopCoroutine (closingCoroutine);
		
		open = false;
		activeScreen = null;

		// play sound

		if (closeSound)
			Audio.PlayClip (closeSound, 1);

		// close

		if (useAnimation && anim)
		{
			anim.SetTrigger ("Close");
			if (closingCoroutine != null)
				StopCoroutine (closingCoroutine);
			closingCoroutine = StartCoroutine (ClosingCoroutine ());
		}
		else
		{
			gameObject.SetActive (false);
		}
	}

	private IEnumerator ClosingCoroutine ()
	{
		float lerp = 0;
		// Unscaled time lets a close finish while timeScale is zero; reopening ends the wait
		// early, and SetActive(open) then leaves the screen active.
		while (lerp < closeDuration && !open)
		{
			lerp += Time.unscaledDeltaTime;
			yield return null;
		}
		gameObject.SetActive (open);
	}

	public virtual void Back ()
	{
		Close (true);

		// open previous menu

		if (previousMenu)
			previousMenu.Open (true, false);
	}


	public static void SetupMenuScreens (Transform menuParent)
	{
		// Passing true finds inactive screens too; all are hidden until opened.
		screens = menuParent.GetComponentsInChildren <MenuScreen> (true);
		foreach (MenuScreen sc in screens)		
			sc.gameObject.SetActive (false);
	}

	public static MenuScreen Open (string targetMenuName, bool useAnimation = true)
	{
		var sc = GetByName (targetMenuName);
		if (sc)
			return Open (sc, useAnimation);
		else
			Debug.LogError ("Can't find menu screen " + targetMenuName);
		return null;
	}

	public static MenuScreen Open (MenuScreen targetMenu, bool useAnimation = true)
	{
		// Returns null and does nothing when the target is already the current menu.
		if (currentMenu == targetMenu)
			return null;
		
		// close other menus if closePreviousMenu is set

		if (targetMenu.closePreviousMenu)
		{
			foreach (MenuScreen screen in screens)
			{
				if (screen != targetMenu && screen.open == true)
					screen.Close (true);
			}
		}

		foreach (MenuScreen screen in screens)
		{
			if (screen == targetMenu)
				screen.Open (useAnimation);
		}

		return targetMenu;
	}

	public static void OpenPrevious ()
	{
		if (!currentMenu)
			return;
		currentMenu.Back ();
	}

	public static void Close (string targetMenuName, bool whipeCurrentMenu = false, bool useAnimation = true)
	{
		// Clearing currentMenu means the next autoOrder open records no previous menu.
		TestWhipeCurrentMenu (whipeCurrentMenu);

		foreach (MenuScreen screen in screens)
		{
				if (screen.gameObject.name == targetMenuName)
				{
					screen.Close (useAnimation);
					break;
				}
		}
	}

	public static void Close (MenuScreen targetMenu, bool whipeCurrentMenu = false, bool useAnimation = true)
	{
		TestWhipeCurrentMenu (whipeCurrentMenu);

		foreach (MenuScreen screen in screens)
		{
			if (screen == targetMenu)
			{
				screen.Close (useAnimation);
				break;
			}
		}
	}

	public static void CloseAll (bool whipeCurrentMenu = false, bool useAnimation = true)
	{
		// forget the current menu if it has a parent

		TestWhipeCurrentMenu (whipeCurrentMenu);

		// close

		foreach (MenuScreen screen in screens)
			screen.Close (useAnimation);
	}

	public static void TestWhipeCurrentMenu (bool whipeCurrentMenu)
	{
		// forget current menu is has parent
		// or if set
		if (currentMenu && currentMenu.previousMenu)
			currentMenu = null;
		
		if (whipeCurrentMenu)
			currentMenu = null;
	}

	public static MenuScreen GetByName (string targetName)
	{
		foreach (MenuScreen menu in screens)
		{
			if (menu.gameObject.name == targetName)
				return menu;
		}
		
		return null;
	}

	public static bool IsOpen (string targetMenuName)
	{
		// Looks the screen up by object name in screens.
		return GetByName (targetMenuName).open;
	}
}
