/// <summary>
/// Global cheat switches kept as static flags for other code to read.
/// </summary>
public static class Cheats
{
    public static bool alwaysPerfect;

    public static bool godmode;

    public static bool noAds;
}
