/*
 * Tests the UILite overlay on the LITE player, the photo viewer (CameraCardboard), the UINoVR
 * screen and Control's head tracking. Lite builds a scene from the Ui path list: every object on
 * those paths gets a Button, a Slider and a Text, so any path can serve as any of them. It also
 * adds a two-eye rig of cameras and screens tagged L and R, a player and UILite. Tests invoke
 * buttons, set slider values and run frames, then read player state, PlayerPrefs, camera settings
 * and screen transforms.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using St = MediaPlayerCtrl.MEDIAPLAYER_STATE;

// Overlay (UILite) on the LITE player, photo viewer, UINoVR, Control.
public class OverlayTests
{
	// UILite's Canvas (C/ PanelControles, A/ PanelAjustes, ~ handle text); objects on the paths get Button, Slider, Text
	static readonly string[] Ui = ("C/SwitchView/SwitchViewStatus C/Reset C/Play C/Pausa C/Settings C/PreviousFile C/NextFile C/Projection/ProjectionStatus C/RotateScreen/RotateScreenStatus " +
		"C/Distance/DistanceReset C/DistanceVertical/DistanceVerticalReset C/LensCorrection/LensCorrectionReset C/FOV~ C/Distance~ C/DistanceVertical/H/DistanceValue C/LensCorrection~ " +
		"C/Posicion/TimeCurrent C/Posicion/TimeLeft C/Posicion/FileName A/SettingsOk A/AudioTrack/AudioTrackText/AudioTrackDescription A/SubtitleTrack/SubtitleTrackText/SubtitleTrackDescription " +
		"A/Scale/ScaleText A/InvertScale/InvertScaleText A/Loop/LoopText A/SubtitleConfig A/Volumen~ A/Brillo~ A/Saturacion~ A/Contraste~ A/Resolution~ ResetViewCounter Buffering/Msg PanelSubtitulos").Split(' ');
	/// <summary>
	/// The message the buffering panel must show once a load failure has lasted.
	/// </summary>
	const string Err = "ERROR...\nTRY PLAYING IN FULL MODE";

	/// <summary>
	/// Expands the shorthand paths. "C/FOV~" becomes "Canvas/PanelControles/FOV" plus "/H/FOV" plus
	/// "Value", and H is then replaced, giving "Canvas/PanelControles/FOV/Handle Slide
	/// Area/Handle/FOVValue". "C/" trims to "Canvas/PanelControles", and a bare name like
	/// "ResetViewCounter" goes under "Canvas/".
	/// </summary>
	static string P(string p)
	{
		p = (p.StartsWith("C/") ? "Canvas/PanelControles/" + p[2..] : p.StartsWith("A/") ? "Canvas/PanelAjustes/" + p[2..] : "Canvas/" + p).TrimEnd('/');
		return (p.EndsWith('~') ? p[..^1] + "/H/" + Path.GetFileName(p[..^1]) + "Value" : p).Replace("/H/", "/Handle Slide Area/Handle/");
	}
	/// <summary>
	/// These helpers go through Host.Make, which also finds inactive objects, so a hidden button or
	/// panel can still be clicked or checked.
	/// </summary>
	static void Click(string p) => Host.Make<Button>(P(p)).onClick.Invoke();
	static Slider S(string p) => Host.Make<Slider>(P(p));
	static string T(string p) => Host.Make<Text>(P(p)).text;
	static bool On(string p) => Host.Make(P(p)).activeSelf;
	/// <summary>
	/// Finds the screen or camera by its eye tag; clones with a cleared tag are not found.
	/// </summary>
	static Transform Scr(char e) => GameObject.FindGameObjectWithTag("Pantalla" + e).transform;
	static Camera Cam(char e) => GameObject.FindGameObjectWithTag("Camara" + e).GetComponent<Camera>();
	static void F(int n = 1) => Engine.Frame(n);
	/// <summary>
	/// Vectors match when they lie within 0.001 of each other.
	/// </summary>
	static void Near(float x, float y, float z, Vector3 v) => Assert.True(Vector3.Distance(new Vector3(x, y, z), v) < 1e-3f);

	// Copies "src:name" media into a new data folder; the first is SelectedFile.
	static void Media(string prefix, params string[] files)
	{
		// Each call starts a new data folder, so earlier prefs and files are gone.
		string dir = Host.Reset();
		foreach (string[] f in files.Select(f => f.Split(':'))) File.Copy(Path.Combine(Host.Data, f[0]), Path.Combine(dir, f[1]));
		PlayerPrefs.SetString("SelectedFile", prefix + Path.Combine(dir, files[0].Split(':')[1]));
	}

	// Builds and loads a UILite scene (player: MediaPlayerCtrl by default), runs two frames.
	static MediaPlayerCtrl Lite(string scene, Action player = null)
	{
		Host.Open(scene, () =>
		{
			foreach (string[] p in Ui.Select(p => P(p).Split('/')))
				for (int n = 2; n <= p.Length; n++) Host.Make(string.Join('/', p[..n]), typeof(Button), typeof(Slider), typeof(Text));
			// The controls panel gets a CanvasGroup, whose alpha ViewSettings reads for the fade.
			foreach (string n in new[] { P("C/"), "Pointer", "CanvasVR", "RCameraVR", "LCameraVR" }) Host.Make(n, typeof(CanvasGroup), typeof(Camera));
			foreach (char e in "LR")
			{
				GameObject c = Host.Make("Rig/Camara" + e, typeof(Camera), typeof(LensCorrection));
				(c.tag, c.transform.localPosition) = ("Camara" + e, new Vector3(e == 'L' ? -0.03f : 0.03f, 0, 0));
				// Making "PantallaX/Sub" and taking its parent creates a screen root that has one
				// child.
				GameObject s = Host.Make("Pantalla" + e + "/Sub").transform.parent.gameObject;
				s.AddComponent<Pantalla>();
				s.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Cardboard/UnlitTexture"));
				(s.tag, s.transform.localPosition, s.transform.localScale) = ("Pantalla" + e, new Vector3(0, 0, 0.895f), new Vector3(2, 1, 1));
			}
			(player ?? (() => Host.Make("Player", typeof(MediaPlayerCtrl))))();
			// UILite is added last, after every object it looks up exists.
			Host.Make("UI", typeof(UILite));
		}, 2);
		return GameObject.FindObjectOfType<MediaPlayerCtrl>();
	}

	[Fact]
	public void OverlayStart()
	{
		Media("file://", "wide.mp4:a.mp4");
		// The stored view prefs are applied at start. Distance 0.07 moves the left screen to x
		// -0.07 and the right to +0.07, DistanceVertical lifts both to y 0.14, and LensDistortion
		// 0 hides the lens slider and disables correction.
		PlayerPrefs.SetFloat("FOV", 95); PlayerPrefs.SetFloat("Distance", 0.07f); PlayerPrefs.SetFloat("DistanceVertical", 0.14f); PlayerPrefs.SetInt("LensDistortion", 0);
		Lite("VR");
		// GameObject.Find skips inactive objects, so a null result shows the Pointer is hidden.
		Assert.False(On("A/") || On("ResetViewCounter") || On("PanelSubtitulos") || On("C/LensCorrection") || On("Buffering") || GameObject.Find("Pointer"));
		foreach (char e in "LR") Assert.Equal((95f, false), (Cam(e).fieldOfView, Cam(e).GetComponent<LensCorrection>().enabled));
		Near(-0.07f, 0.14f, 0.895f, Scr('L').localPosition);
		Near(0.07f, 0.14f, 0.895f, Scr('R').localPosition);
		// The position slider spans 1000, matching the one-second clip seen in the time labels of
		// ResetViewTimesEscape.
		Assert.Equal((1000f, 1f), (S("C/Posicion").maxValue, S("A/Volumen").value));
		// The screen height follows the video's aspect: width 2 × 36/64 = 1.125.
		Assert.Equal(("1:1", "a.mp4", 2 * 36f / 64), (T("A/Scale/ScaleText"), T("C/Posicion/FileName"), Scr('L').localScale.y));

		// The non-VR scene hides the VR-only controls.
		Lite("NormalNoVR");
		Assert.False(On("C/Reset") || On("C/Distance") || On("C/DistanceVertical") || On("C/LensCorrection") || On("C/SwitchView"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PlaybackControls()
	{
		Media("file://", "wide.mp4:a.mp4", "tall.mp4:b.mp4");
		MediaPlayerCtrl m = Lite("VR");
		Click("C/Pausa"); F();
		Assert.Equal((St.PAUSED, true, false), (m.m_CurrentState, On("C/Play"), On("C/Pausa")));
		Click("C/Play"); F();
		Assert.Equal((St.PLAYING, false, true), (m.m_CurrentState, On("C/Play"), On("C/Pausa")));

		// Before DragPosicion the slider does not seek, so the player only advances by itself;
		// after it, the slider value becomes the seek position.
		S("C/Posicion").value = 700;
		Assert.InRange(m.m_iCurrentSeekPosition, 0, 100);
		Host.Make<UILite>("UI").DragPosicion();
		S("C/Posicion").value = 600;
		Assert.Equal(600, m.m_iCurrentSeekPosition);

		S("A/Volumen").value = 0.5f;
		Assert.Equal((0.5f, "50%"), (m.GetVolume(), T("A/Volumen~")));

		Click("C/Pausa"); Click("C/NextFile");
		// A paused player that skips to the next file shows Pausa again, meaning playback resumes.
		Assert.Equal((true, false, true), (PlayerPrefs.GetString("SelectedFile").EndsWith("/b.mp4"), On("C/Play"), On("C/Pausa")));
		Click("C/PreviousFile");
		Assert.EndsWith("/a.mp4", PlayerPrefs.GetString("SelectedFile"));

		// Loop starts at 0 and cycles 1 ON, 2 OFF, 0 NEXT, stored both on the player and in
		// LoopMode.
		foreach (var (mode, text) in new[] { (1, "ON"), (2, "OFF"), (0, "NEXT") })
		{
			Click("A/Loop");
			Assert.Equal((mode, mode, text), (m.loopMode, PlayerPrefs.GetInt("LoopMode"), T("A/Loop/LoopText")));
		}
	}

	[Fact]
	public void ViewSettings()
	{
		Media("file://", "wide.mp4:a.mp4");
		Lite("VR");
		CanvasGroup controls = Host.Make<CanvasGroup>(P("C/"));
		// Runs n frames, then reads the controls' alpha.
		float Alpha(int n) { F(n); return controls.alpha; }
		// Controls stay visible for 100 frames and fade out by 200. A tap shows them at once and
		// restarts that timing.
		Assert.Equal((1f, 0f), (Alpha(100), Alpha(100)));
		Engine.Tap(Vector3.zero);
		Assert.Equal((1f, 1f, 0f), (controls.alpha, Alpha(100), Alpha(100)));

		S("C/FOV").value = 100;
		Assert.Equal((100f, 100f, 100f), (Cam('L').fieldOfView, Cam('R').fieldOfView, PlayerPrefs.GetFloat("FOV")));
		LensCorrection lens = Cam('R').GetComponent<LensCorrection>();
		S("C/LensCorrection").value = 0.3f;
		// One slider sets both lens strengths and enables the effect; its reset button disables
		// it.
		Assert.Equal((0.3f, 0.3f, true), (lens.strengthX, lens.strengthY, lens.enabled));
		Click("C/LensCorrection/LensCorrectionReset");
		Assert.False(lens.enabled);

		S("C/Distance").value = 0.07f;
		S("C/DistanceVertical").value = 0.14f;
		Near(-0.07f, 0.14f, 0.895f, Scr('L').localPosition);
		Near(0.07f, 0.14f, 0.895f, Scr('R').localPosition);
		Assert.Equal(("50%", "50%", 0.07f, 0.14f), (T("C/Distance~"), T("C/DistanceVertical/H/DistanceValue"), PlayerPrefs.GetFloat("Distance"), PlayerPrefs.GetFloat("DistanceVertical")));
		Click("C/Distance/DistanceReset");
		Click("C/DistanceVertical/DistanceVerticalReset");
		// The resets bring both screens back to the centre line at their starting depth.
		foreach (char e in "LR") Near(0, 0, 0.895f, Scr(e).localPosition);

		foreach (var (text, l, r) in new[] { ("ON", 9, 8), ("OFF", 8, 9) })
		{
			Click("C/SwitchView");
			// SwitchView swaps the eyes' culling layers: ON gives the left eye layer 9 and the
			// right layer 8, and OFF reverses them.
			Assert.Equal((text, 1 << l, 1 << r), (T("C/SwitchView/SwitchViewStatus"), Cam('L').cullingMask, Cam('R').cullingMask));
		}

		Click("A/Scale");
		// The 4:3 scale sets the height to 2 × 3/4 = 1.5, and inverting it gives 2 × 4/3 ≈ 2.667.
		Assert.Equal(("4:3", 1.5f, 1.5f), (T("A/Scale/ScaleText"), Scr('L').localScale.y, Scr('R').localScale.y));
		Click("A/InvertScale");
		Assert.Equal(("ON", 2.667f), (T("A/InvertScale/InvertScaleText"), MathF.Round(Scr('R').localScale.y, 3)));

		Material mat = Scr('L').GetComponent<Renderer>().sharedMaterial;
		S("A/Brillo").value = 0.8f;
		// Moving Brillo off 0.5 switches the material to the HSBC shader with 0.8 in the second
		// component. Returning to 0.5 restores the plain shader.
		Assert.Equal(("Unlit/HSBC", true), (mat.shader.name, new Vector4(0, 0.8f, 0.5f, 0.5f) == mat.GetVector("_HSBC")));
		S("A/Brillo").value = 0.5f;
		Assert.Equal("Cardboard/UnlitTexture", mat.shader.name);

		Click("C/Settings");
		// Settings opens PanelAjustes, hides its own button and fades the controls out; SettingsOk
		// reverses both.
		Assert.Equal((true, false, 0f), (On("A/"), On("C/Settings"), controls.alpha));
		Click("A/SettingsOk");
		Assert.Equal((false, true), (On("A/"), On("C/Settings")));
	}

	[Fact]
	public void ResetViewTimesEscape()
	{
		Media("file://", "wide.mp4:a.mp4");
		MediaPlayerCtrl m = Lite("VR");
		Click("C/Pausa");
		// Without the drag start the slider would not seek.
		Host.Make<UILite>("UI").DragPosicion();
		string Times(int ms) { S("C/Posicion").value = ms; F(); return T("C/Posicion/TimeCurrent") + T("C/Posicion/TimeLeft"); }
		// Time left is shown with a minus sign; at 1000 ms the one-second clip is at its end.
		Assert.Equal(("00:00:00-00:00:01", "00:00:01-00:00:00"), (Times(0), Times(1000)));

		// With the rig turned 90° about Y, a reset must recentre the screens on the new heading.
		GameObject.Find("Rig").transform.rotation = Quaternion.Euler(0, 90, 0);
		Click("C/Reset");
		string Count(int n) { F(n); return On("ResetViewCounter") ? T("ResetViewCounter") : "off"; }
		// The counter shows 5 at once, 4 after 60 frames, and is hidden 250 frames later.
		Assert.Equal(("5", "4", "off"), (Count(0), Count(60), Count(250)));
		// Each screen must sit 0.895 along the given world X direction and face along it.
		void At(int x) { foreach (char e in "LR") { Near(x * 0.895f, 0, 0, Scr(e).position); Near(x, 0, 0, Scr(e).forward); } }
		At(1);
		// LandscapeRight turns the recentred view around to -X, and LandscapeLeft brings it back.
		Screen.orientation = ScreenOrientation.LandscapeRight; F();
		At(-1);
		Screen.orientation = ScreenOrientation.LandscapeLeft; F();
		At(1);

		// Escape, pressed and released, returns to SelectMode with the player stopped.
		Engine.Press(KeyCode.Escape); Engine.Release(KeyCode.Escape); F();
		Assert.Equal(("SelectMode", St.STOPPED), (Application.loadedLevelName, m.m_CurrentState));
	}

	[Fact]
	public void LastingError()
	{
		// The first file is an image renamed to .mp4, so it cannot play.
		Media("file://", "photo.jpg:a.mp4", "wide.mp4:b.mp4");
		Lite("VR");
		F(30);
		// At 30 frames the error is not shown yet; by 70 it has lasted long enough to appear.
		Assert.NotEqual(Err, T("Buffering/Msg"));
		F(40);
		Assert.Equal((Err, true), (T("Buffering/Msg"), On("Buffering")));

		Lite("VR");
		Click("C/NextFile");
		F(70);
		// Moving to a playable file restores the buffering text and hides the panel.
		Assert.Equal(("BUFFERING...", false), (T("Buffering/Msg"), On("Buffering")));
	}

	[Fact]
	public void PhotoViewer()
	{
		// An empty prefix keeps SelectedFile a bare path, and d.mp4 is the one video among the
		// images.
		Media("", "photo.jpg:a.jpg", "icon.png:b.png", "photo.jpg:c.jpeg", "wide.mp4:d.mp4");
		// An array holds the border so the builder lambda can fill it in.
		GameObject[] l = null, r = null, border = { null };
		Lite("CameraCardboard", () =>
		{
			GameObject go = Host.Make("Player", typeof(CameraCardboard), typeof(MediaPlayerCtrl));
			go.GetComponent<MediaPlayerCtrl>().enabled = false;
			// Each eye gets a curved clone of its screen. The clone's tag is cleared so Scr still
			// finds only the flat one.
			GameObject[] Pair(char e) { GameObject c = UnityEngine.Object.Instantiate(Scr(e).gameObject); (c.tag, c.GetComponent<Pantalla>().pantallaCurva) = ("", true); return new[] { Scr(e).gameObject, c }; }
			(l, r, border[0]) = (Pair('L'), Pair('R'), Host.Make("Border"));
			CameraCardboard cc = go.GetComponent<CameraCardboard>();
			(cc.pantallasL, cc.pantallasR, cc.projectionStatus, cc.borders) = (new(l), new(r), new[] { "FLAT", "CURVED" }, border);
		});
		Assert.False(On("A/Volumen") || On("C/SwitchView") || On("C/Posicion") || On("C/Pausa") || border[0].activeSelf);

		string Next() { Click("C/NextFile"); return Shown(); }
		// Checks that the shown texture belongs to the file: the png is 128 wide and the jpgs 64.
		string Shown() { string f = PlayerPrefs.GetString("SelectedFile"); Assert.Equal(f.EndsWith(".png") ? 128 : 64, r[0].GetComponent<Renderer>().sharedMaterial.mainTexture.width); return f; }
		string[] seen = { Shown(), Next(), Next(), Next() };
		Click("C/PreviousFile");
		// Next runs a, b, c and then back to a, so d.mp4 is skipped and the list wraps; previous
		// from a gives c.
		Assert.Equal((seen[0], seen[2], 3), (seen[3], Shown(), seen.Distinct().Count()));

		foreach (var (text, curved) in new[] { ("CURVED", true), ("FLAT", false) })
		{
			Click("C/Projection");
			// CURVED hides the flat screens and shows the curved ones with the border; FLAT
			// reverses this.
			Assert.Equal((text, !curved, curved, curved), (T("C/Projection/ProjectionStatus"), l[0].activeSelf, r[1].activeSelf, border[0].activeSelf));
		}
		foreach (var (text, z) in new[] { ("90º", 90f), ("180º", 180f), ("270º", 270f), ("0º", 0f) })
		{
			Click("C/RotateScreen");
			Assert.Equal(text, T("C/RotateScreen/RotateScreenStatus"));
			// (z+1)%360-1 maps an angle like 359.99 to about -0.01, so the 0° step compares near 0
			// to two decimals.
			foreach (GameObject s in l.Concat(r)) Assert.Equal(z, (s.transform.eulerAngles.z + 1) % 360 - 1, 2);
		}

		l[0].transform.position = r[1].transform.position = Vector3.one;
		Click("C/Reset");
		F(310);
		Near(0, 0, 0.895f, l[0].transform.position);
		// After Reset and 310 frames the flat left screen is back at depth 0.895 and the curved
		// right one at the right eye's 0.03 offset. The border, hidden by the last FLAT, is shown
		// again.
		Near(0.03f, 0, 0, r[1].transform.position);
		Assert.True(border[0].activeSelf);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void NoVRScreen()
	{
		Media("file://", "wide.mp4:a.mp4");
		string[] boxes = { "Up", "Down", "Left", "Right", "Pausa", "Play" };
		// Six tap boxes sit 100 apart on layer 5, matching the layerUI mask set below.
		for (int i = 0; i < boxes.Length; i++) Host.Box(boxes[i], 100 * i, 0, 5);
		UINoVR u = Host.Make<UINoVR>("UI");
		Camera C(string n) => Host.Make<Camera>(n);
		Slider Sl(string n) => Host.Make<Slider>(n);
		(u.camera, u.cameraL, u.cameraR, u.fov, u.distance, u.posicion) = (C("Camera"), C("L"), C("R"), Sl("Fov"), Sl("Distance"), Sl("Posicion"));
		(u.player, u.controles, u.layerUI, u.pantallaL, u.pantallaR) = (Host.Make<MediaPlayerCtrl>("Player"), Host.Make<CanvasGroup>("Canvas"), 1 << 5, Host.Make("PL"), Host.Make("PR"));
		F(2);

		u.pantallaR.transform.localPosition = new Vector3(0, 0.25f, 0);
		u.fov.value = 200;
		u.distance.value = 0.3f;
		// The FOV slider sets the right screen's Y rotation, and the distance slider its X
		// position; its Y of 0.25 is kept.
		Assert.Equal((200f, 0.3f, 0.25f), (MathF.Round(u.pantallaR.transform.localEulerAngles.y), u.pantallaR.transform.localPosition.x, u.pantallaR.transform.localPosition.y));
		void Tap(string name) => Engine.Tap(GameObject.Find(name).transform.position);
		(float, float) Eyes() => (u.cameraL.transform.localPosition.x, u.cameraR.transform.localPosition.x);
		Tap("Pausa");
		Assert.Equal(St.PAUSED, u.player.m_CurrentState);
		Tap("Up"); Tap("Up"); Tap("Down");
		// A net of one step up leaves both cameras at 61.
		Assert.Equal((61f, 61f), (u.cameraL.fieldOfView, u.cameraR.fieldOfView));
		Tap("Left");
		// Left moves the eyes apart to ±0.01, and Right brings them back to 0.
		Assert.Equal((0.01f, -0.01f), Eyes());
		Tap("Right");
		Assert.Equal((0f, 0f), Eyes());
		Tap("Play");
		Assert.Equal(St.PLAYING, u.player.m_CurrentState);

		F(50);
		// After 50 frames the position slider spans the clip and the controls are shown. Unlike
		// UILite, setting the slider seeks without a drag start, and 150 more frames hide the
		// controls.
		Assert.Equal((1000f, 1f), (u.posicion.maxValue, u.controles.alpha));
		u.posicion.value = 500;
		Assert.Equal(500, u.player.m_iCurrentSeekPosition);
		F(150);
		Assert.Equal(0, u.controles.alpha);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void HeadTracking()
	{
		Host.Reset();
		Transform head = Host.Make("Head", typeof(Control)).transform;
		(Engine.acceleration, Engine.compassHeading) = (new Vector3(0, -0.5f, -0.8660254f), 90);
		F(300);
		float Off(Quaternion q) => Quaternion.Angle(head.localRotation, q);
		Assert.InRange(Off(Quaternion.Euler(60, 90, 0)), 0, 0.5f);

		(Engine.acceleration, Engine.compassHeading) = (new Vector3(-0.5f, -0.8660254f, 0), 45);
		Quaternion target = Quaternion.Euler(0, 45, 30);
		float gap = Off(target);
		F();
		// One frame closes only 4–10% of the gap to the new target, so the head eases in rather
		// than jumping, and it settles within 0.5° after 300 frames.
		Assert.InRange(Off(target), gap * 0.9f, gap * 0.96f);
		F(300);
		Assert.InRange(Off(target), 0, 0.5f);
	}
}
