// Stand-in for the launcher plugin: the URI the app was opened with (set by the host), or null.
public static class AndroidLauncher
{
	public static string uri;

	public static string getLauncherURI() { return uri; }
}
