/*
 * Tests the main menu, the more-apps screen, the source menu (BrowserMode) and the file browsers.
 * Each test resets the engine, registers a scene builder through Host.Open and drives the UI by
 * invoking button events, tapping screen points, pressing keys and running frames. The checks read
 * Application.loadedLevelName, PlayerPrefs, Engine.openedUrls and Engine.errors. Build<T> wires a
 * script's public fields to child objects, the more-apps test serves its list and icons from a
 * local HttpListener, and the browser tests work on real temporary folders.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using android.content;
using ImageVideoContactPicker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Main menu, more apps, source menu and the file browsers.
public class MenuTests
{
	// The script on `root`, with one child per public object field holding that field's component.
	static T Build<T>(string root) where T : MonoBehaviour
	{
		// Every public field of type GameObject gets a child with a CanvasGroup, so its alpha can
		// be read. Every Component-typed field gets a child holding that component, and other
		// fields are skipped. For example, a Button field named play becomes "Menu/play" with a
		// Button assigned to it.
		T ui = Host.Make<T>(root);
		foreach (FieldInfo f in typeof(T).GetFields())
		{
			bool obj = f.FieldType == typeof(GameObject);
			if (!obj && !typeof(Component).IsAssignableFrom(f.FieldType)) continue;
			GameObject go = Host.Make(root + "/" + f.Name, obj ? typeof(CanvasGroup) : f.FieldType);
			f.SetValue(ui, obj ? go : go.GetComponent(f.FieldType));
		}
		return ui;
	}

	/// <summary>
	/// Calls the click listeners directly, bypassing any raycast or layer check; the path must name
	/// an active object.
	/// </summary>
	static void Click(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

	static UIBrowserMode Open()
	{
		// The builder runs inside the scene load, so the script instance is looked up again after
		// Host.Open returns.
		Host.Open("BrowserMode", () =>
		{
			UIBrowserMode ui = Build<UIBrowserMode>("Menu");
			foreach (string n in "CurrentVideoMode CurrentVideoModeDescription CurrentPlayingMode CurrentPlayingModeDescription ImageSettingsDescription LensDistortionDescription HWDescription".Split(' '))
				Host.Make("Menu/" + n, typeof(Text));
			// Stub sliders clamp to 0..1 by default, so the range is widened for the stored
			// caching of 3 and the later value 5 to survive.
			ui.networkCaching.maxValue = 10;
			// Both side panels start off-screen at x 1000 with the mode panel at 0, the layout the
			// slide test expects.
			ui.panelPicker.transform.localPosition = ui.panelSettings.transform.localPosition = new Vector3(1000, 0, 0);
		});
		return Object.FindObjectOfType<UIBrowserMode>();
	}

	static string Now => Application.loadedLevelName;

	static string P(string k) => PlayerPrefs.GetString(k);

	/// <summary>
	/// Looks the object up by name alone, since the description texts are unique children of Menu.
	/// </summary>
	static string Text(string n) => GameObject.Find(n).GetComponent<Text>().text;

	[Fact]
	public void MainMenuRoutesItsButtons()
	{
		Host.Reset();
		Host.Open("MainMenu", () => Build<UIMainMenu>("Menu"));
		Click("Menu/facebook"); Click("Menu/rate"); Click("Menu/pro");
		Assert.Equal(new[] { "https://www.facebook.com/VRVideoPlayer/", "market://details?id=com.example.VRVideoPlayer", "market://details?id=com.example.VRPlayerPRO" }, Engine.openedUrls);
		Click("Menu/quit");
		Assert.True(Engine.quitRequested);
		// Clearing the flag makes the next check prove that Escape by itself asks to quit.
		Engine.quitRequested = false;
		Engine.Press(KeyCode.Escape); Engine.Frame();
		Assert.True(Engine.quitRequested);
		Click("Menu/play"); Engine.Frame();
		Assert.Equal("BrowserMode", Now);
		// Play left the scene, so the stored builder reopens it before the next button.
		Host.Open("MainMenu", Engine.scenes["MainMenu"]);
		Click("Menu/moreGames"); Engine.Frame();
		Assert.Equal("MoreGames", Now);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void MainMenuSharesThroughTheChooser()
	{
		Host.Reset();
		Host.Open("MainMenu", () => Build<UIMainMenu>("Menu"));
		Click("Menu/share");
		// The chooser is the last intent the activity started; it carries the ACTION_SEND intent
		// in EXTRA_INTENT.
		Intent chooser = com.unity3d.player.UnityPlayer.currentActivity.started.Last();
		Assert.Equal("Share Via", chooser.extras[Intent.EXTRA_TITLE]);
		Intent send = (Intent)chooser.extras[Intent.EXTRA_INTENT];
		Assert.Equal((Intent.ACTION_SEND, "text/plain"), (send.action, send.type));
		Assert.Equal("VR Video Player", send.extras[Intent.EXTRA_SUBJECT]);
		Assert.Equal("https://play.google.com/store/apps/details?id=com.example.VRVideoPlayer", send.extras[Intent.EXTRA_TEXT]);
	}

	[Fact]
	public void MoreGamesListsOtherAppsFromTheServer()
	{
		Host.Reset();
		// Binding port 0 lets the system pick a free port, which is then released for the
		// HttpListener to use on loopback.
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		string url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
		free.Stop();
		using var http = new HttpListener();
		http.Prefixes.Add(url);
		http.Start();
		byte[] icon = File.ReadAllBytes(Path.Combine(Host.Data, "icon.png"));
		// Entries are split by ';' into "bundle,iconUrl". The check below expects only com.a.one
		// and com.b.two to be shown: the app's own bundle, "bad" and the empty tail are left out.
		byte[] list = Encoding.UTF8.GetBytes($"com.a.one,{url}a.png;com.b.two,{url}a.png;com.example.self,{url}a.png;bad;\n");
		// Runs until the listener is disposed at the end of the test; /list returns the list and
		// every other path returns the icon.
		Task.Run(() => { while (true) { var c = http.GetContext(); c.Response.OutputStream.Write(c.Request.Url.AbsolutePath == "/list" ? list : icon); c.Response.Close(); } });

		Engine.scenes["MoreGames"] = () =>
		{
			Host.Make<Camera>("Camera");
			// Gives the screen its own bundle id, so that entry is left out of the list.
			Host.Make<GoogleAnalytics>("API").bundleID = "com.example.self";
			Host.Box("CrossPromotion/CrossPromotionGame", 0, 0, 5).AddComponent<Image>();
			UIMoreGames ui = Build<UIMoreGames>("More");
			ui.listUrl = url + "list";
			// Mask for layer 5, which all the tap boxes here are placed on.
			ui.layer = 1 << 5;
			Host.Box("More/Back", 100, 0, 5);
			Host.Box("More/Facebook", 200, 0, 5);
		};
		Host.Open("MoreGames", Engine.scenes["MoreGames"]);
		// Gives the list download and the icon downloads frames to finish.
		Engine.Frame(5);
		Transform promo = GameObject.Find("CrossPromotion").transform;
		Assert.Equal(new[] { "com.a.one", "com.b.two" }, Enumerable.Range(0, promo.childCount).Select(i => promo.GetChild(i).name));
		// The second entry's sprite covers its whole downloaded icon.
		Assert.Equal(new Rect(0, 0, 128, 96), promo.GetChild(1).GetComponent<Image>().sprite.rect);

		// Moves the first entry off the shared origin, so a tap at (0,100) hits it alone.
		promo.GetChild(0).localPosition = new Vector3(0, 100, 0);
		Engine.Tap(new Vector3(0, 100, 0));
		Engine.Tap(new Vector3(200, 0, 0));
		Assert.Equal(new[] { "market://details?id=com.a.one", "https://www.facebook.com/ExampleStudio/" }, Engine.openedUrls);
		// Each handled tap also plays the click sound.
		Assert.True(GameObject.Find("More/sonidoClick").GetComponent<AudioSource>().isPlaying);
		Engine.Tap(new Vector3(100, 0, 0));
		Assert.Equal("MainMenu", Now);
		Host.Open("MoreGames", Engine.scenes["MoreGames"]);
		Engine.Press(KeyCode.Escape); Engine.Frame();
		Assert.Equal("MainMenu", Now);
		Assert.Empty(Engine.errors);
	}

	static float X(GameObject g) => g.transform.localPosition.x;

	[Fact]
	public void BrowserModePanelsSlideAndButtonsLeave()
	{
		Host.Reset();
		UIBrowserMode ui = Open();
		// Each side button slides the mode panel out to x 1000 and its own panel in to 0; 40
		// frames let the slide finish, and its back button reverses the slide.
		foreach (var (b, panel) in new[] { (ui.gallery, ui.panelPicker), (ui.settings, ui.panelSettings) })
		{
			b.onClick.Invoke(); Engine.Frame(40);
			Assert.Equal((1000f, 0f), (X(ui.panelSelectMode), X(panel)));
			(b == ui.gallery ? ui.backPicker : ui.backSettings).onClick.Invoke(); Engine.Frame(40);
			Assert.Equal((0f, 1000f), (X(ui.panelSelectMode), X(panel)));
		}
		// Outside the no-gyroscope case the notice keeps full alpha.
		Assert.Equal(1, ui.giroscopio.GetComponent<CanvasGroup>().alpha);
		ui.browse.onClick.Invoke(); Engine.Frame();
		Assert.Equal("Browser", Now);
		// Browse left the scene, so it is rebuilt before Back is tried.
		Open().back.onClick.Invoke(); Engine.Frame();
		Assert.Equal("MainMenu", Now);
		Open();
		Engine.Press(KeyCode.Escape); Engine.Frame();
		Assert.Equal("MainMenu", Now);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void GalleryPicksOpenTheirScenes()
	{
		string dir = Host.Reset();
		string vid = Path.Combine(dir, "clip.mp4"), pic = Path.Combine(dir, "pic.jpg");
		File.Copy(Path.Combine(Host.Data, "wide.mp4"), vid);
		File.Copy(Path.Combine(Host.Data, "photo.jpg"), pic);
		UIBrowserMode ui = Open();
		// Both a cancelled pick (null) and a missing file must leave the scene, keep SelectedFile
		// unset (shown by the "none" default) and hide the loading overlay.
		foreach (string picked in new[] { null, dir + "/missing.mp4" })
		{
			AndroidPicker.picked = picked;
			ui.video.onClick.Invoke(); ui.image.onClick.Invoke(); Engine.Frame(5);
		}
		Assert.Equal(("BrowserMode", "none", false), (Now, PlayerPrefs.GetString("SelectedFile", "none"), ui.loading.activeSelf));

		AndroidPicker.picked = vid;
		ui.video.onClick.Invoke(); Engine.Frame();
		Assert.Equal("SelectMode", Now);
		Assert.Equal(("file://" + vid, "clip.mp4", "Gallery"), (P("SelectedFile"), P("FileName"), P("BrowserMode")));

		AndroidPicker.picked = pic;
		ui = Open();
		ui.image.onClick.Invoke();
		// An image pick shows the loading overlay at once and is still on BrowserMode after one
		// frame. After three more frames it opens CameraCardboard with the bare path.
		Assert.True(ui.loading.activeSelf);
		Engine.Frame();
		Assert.Equal("BrowserMode", Now);
		Engine.Frame(3);
		Assert.Equal(("CameraCardboard", pic), (Now, P("SelectedFile")));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SettingsAreStoredAndShown()
	{
		Host.Reset();
		PlayerPrefs.SetString("SelectedSubtitle", "old.srt");
		UIBrowserMode ui = Open();
		// Opening the menu clears a leftover subtitle to the empty string.
		Assert.Equal("", PlayerPrefs.GetString("SelectedSubtitle", "none"));
		foreach (Toggle t in new[] { ui.vrControl, ui.trueColor, ui.imageSettings, ui.lensDistortion, ui.hardwareAcceleration })
			t.isOn = !t.isOn;
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, "VRControl TrueColor ImageSettings LensDistortion HardwareAcceleration".Split(' ').Select(k => PlayerPrefs.GetInt(k, -1)));
		Assert.Equal(("Brightness, Color and Contrast settings", "Real time lens correction", "Enable to increase performance"), (Text("ImageSettingsDescription"), Text("LensDistortionDescription"), Text("HWDescription")));
		ui.imageSettings.isOn = true;
		Assert.Equal((1, "Disable to increase performance"), (PlayerPrefs.GetInt("ImageSettings"), Text("ImageSettingsDescription")));

		// Two nexts land on mode 0 and one previous wraps from 0 to 2. For the playing mode, next
		// gives 0 and previous from 0 gives 1, so it cycles between 0 and 1.
		ui.nextVideoMode.onClick.Invoke(); ui.nextVideoMode.onClick.Invoke();
		Assert.Equal((0, "FORMAT:RGB24", "Best quality"), (PlayerPrefs.GetInt("VideoMode"), Text("CurrentVideoMode"), Text("CurrentVideoModeDescription")));
		ui.previousVideoMode.onClick.Invoke();
		Assert.Equal((2, "FORMAT:YUV"), (PlayerPrefs.GetInt("VideoMode"), Text("CurrentVideoMode")));
		ui.nextPlayingMode.onClick.Invoke();
		Assert.Equal((0, "MODE:LITE", "Max performance, no codecs, no subtitles"), (PlayerPrefs.GetInt("PlayingMode"), Text("CurrentPlayingMode"), Text("CurrentPlayingModeDescription")));
		ui.previousPlayingMode.onClick.Invoke();
		Assert.Equal((1, "MODE:FULL"), (PlayerPrefs.GetInt("PlayingMode"), Text("CurrentPlayingMode")));

		// The stored caching shows as whole seconds, and moving the slider both saves the float
		// and updates the label.
		Assert.Equal("3s", ui.networkCachingText.text);
		ui.networkCaching.value = 5;
		Assert.Equal((5f, "5s"), (PlayerPrefs.GetFloat("NetworkCaching"), ui.networkCachingText.text));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void NoGyroscopeNoticePulses()
	{
		Host.Reset();
		Engine.supportsGyroscope = false;
		CanvasGroup notice = Open().giroscopio.GetComponent<CanvasGroup>();
		// Records the notice alpha for 260 frames, one sample per frame.
		float[] a = Enumerable.Range(0, 260).Select(_ => { Engine.Frame(); return notice.alpha; }).ToArray();
		// Finds the first peak and the first frame after it where the alpha falls below .05;
		// FindIndex gives -1 if it never does.
		int peak = System.Array.IndexOf(a, a.Max()), low = System.Array.FindIndex(a, peak, x => x < .05f);
		// The notice must reach near full alpha, fade to almost zero, and then rise past .5 again,
		// so it pulses rather than fading once.
		Assert.True(a[peak] > .95f && low > 0 && a.Skip(low).Max() > .5f);
	}

	static void Browser<T>(string folder) where T : FileBrowser
	{
		Host.Open("Browser", () =>
		{
			// Template entry: a Button with a fileClass whose label is a child Text. It is made
			// inactive so that the default GetComponentsInChildren in Labels skips it.
			GameObject item = Host.Make("Canvas/List/Item", typeof(Button), typeof(fileClass));
			item.GetComponent<fileClass>().label = Host.Make<Text>("Canvas/List/Item/Label");
			item.SetActive(false);
			T browser = Host.Make<T>("Canvas");
			browser.item = item;
			// The folder the browser starts in.
			browser.carpeta = folder;
		});
		Engine.Frame();
	}

	static string[] Labels() => GameObject.Find("Canvas/List").GetComponentsInChildren<fileClass>().Select(f => f.label.text).ToArray();

	static void Pick(string label)
	{
		GameObject.Find("Canvas/List").GetComponentsInChildren<fileClass>().First(f => f.label.text == label).GetComponent<Button>().onClick.Invoke();
		Engine.Frame();
	}

	static string Folder(string dir, params string[] files)
	{
		Directory.CreateDirectory(Path.Combine(dir, "Sub"));
		// Sub is created first, so "Sub/b.mkv" lands inside it.
		foreach (string f in files) File.WriteAllText(Path.Combine(dir, f), "");
		return dir;
	}

	[Fact]
	public void FileBrowserListsAndOpens()
	{
		string dir = Folder(Path.Combine(Host.Reset(), "media"), "a.mp4", "p.JPG", "notes.txt", "Sub/b.mkv");
		Browser<FileBrowser>(dir);
		// ".." comes first, then folders, then media files only; notes.txt is not listed, and an
		// upper-case .JPG is listed.
		Assert.Equal(new[] { "..", "Sub", "a.mp4", "p.JPG" }, Labels());
		Pick("Sub");
		Assert.Equal(new[] { "..", "b.mkv" }, Labels());
		Pick("b.mkv");
		Assert.Equal("SelectMode", Now);
		Assert.Equal(("file://" + dir + "/Sub/b.mkv", "b.mkv", "Browser"), (P("SelectedFile"), P("FileName"), P("BrowserMode")));
		Browser<FileBrowser>(dir);
		Pick("p.JPG");
		// A browsed image opens CameraCardboard with the bare path.
		Assert.Equal(("CameraCardboard", dir + "/p.JPG"), (Now, P("SelectedFile")));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SubtitleBrowserPicksAnSrt()
	{
		string dir = Folder(Path.Combine(Host.Reset(), "media"), "a.mp4", "a.srt");
		PlayerPrefs.SetString("SelectedFile", "file://" + dir + "/a.mp4");
		// Although "/" is passed in, the listing shows the folder of SelectedFile with only the
		// .srt file, and the pick is stored as a bare path.
		Browser<FileBrowserSubtitles>("/");
		Assert.Equal(new[] { "..", "Sub", "a.srt" }, Labels());
		Pick("a.srt");
		Assert.Equal(("SelectMode", dir + "/a.srt"), (Now, P("SelectedSubtitle")));
		Assert.Empty(Engine.errors);
	}
}
