using UnityEngine;
using Xunit;

// The launcher screen, built as the example builds it.
public class CookiesTests
{
	static void Start(string uri)
	{
		AndroidLauncher.uri = uri;
		Host.Open("Cookies", Program.BuildCookies, 2);
	}

	[Fact]
	public void OpenedWithAFileGoesToItsScene()
	{
		Host.Reset();
		// A video URI with %20 goes to SelectMode and is stored decoded, with its file name and
		// Gallery as the mode; an image, even with a .JPG extension, opens CameraCardboard as a
		// bare path.
		Start("file:///sdcard/My%20Movies/clip.mp4");
		Assert.Equal("SelectMode", Application.loadedLevelName);
		Assert.Equal("file:///sdcard/My Movies/clip.mp4", PlayerPrefs.GetString("SelectedFile"));
		Assert.Equal("clip.mp4", PlayerPrefs.GetString("FileName"));
		Assert.Equal("Gallery", PlayerPrefs.GetString("BrowserMode"));

		Start("file:///sdcard/photo.JPG");
		Assert.Equal("CameraCardboard", Application.loadedLevelName);
		Assert.Equal("/sdcard/photo.JPG", PlayerPrefs.GetString("SelectedFile"));
	}

	[Fact]
	public void ConsentIsAskedOnceAndMoreInfoOpensThePrivacyPage()
	{
		string data = Host.Reset();
		Start(null);
		Assert.True(GameObject.Find("panelCookies"));
		Engine.Tap(GameObject.Find("MoreInfo").transform.position);
		Assert.Equal(new[] { "http://studio.example/privacy-policy/" }, Engine.openedUrls);
		Assert.Equal("Cookies", Application.loadedLevelName);
		// A tap that hits neither button leaves the panel up.
		Engine.Tap(new Vector3(0, 400, 0));
		Assert.Equal("Cookies", Application.loadedLevelName);
		Engine.Tap(GameObject.Find("Continue").transform.position);
		Assert.Equal("Splash", Application.loadedLevelName);

		// Prefs outlive the process: the next start skips the panel.
		Engine.Reset(data + "/");
		Start(null);
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.Empty(Engine.openedUrls);
	}
}
