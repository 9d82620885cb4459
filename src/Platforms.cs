/// <summary>
/// The platform this build is made for; the full and lite builds differ in which leaderboards they use.
/// </summary>
public static class Platforms
{
	public static readonly Platform platform = Platform.iOSFull;
}
