/*
 * Holds static references to shared scene objects so other classes can reach them as
 * The.guiControl, The.player, The.generateTrack and so on; the class has no logic, and each field
 * is null until assigned.
 */
using UnityEngine;

public class The : MonoBehaviour
{
	public static Background background;
	public static GenerateTrack generateTrack;
	public static GuiControl guiControl;
	public static PlayerControl player;
	public static GameLogic gameLogic;
	public static GameCamera gameCamera;
	public static Tutorial tutorial;
	public static Sound sound;
	public static OfflineBonus offlineBonus;
	public static Challenges challanges;
	public static RacingControl racingControl;
	public static FinishLine finishline;
	public static BotBoat boss;
	public static Purchaser purchaser;
	public static OptionsMenu optionsMenu;
	public static MissionScreen missionScreen;
	public static LuckyFindScreen luckyFindScreen;
	public static ShopMenu shopMenu;
	public static ResourceManager resources;
}
