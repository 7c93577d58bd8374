/*
 * Tests the full video player by building its scene in code, storing the file URL in PlayerPrefs
 * under "SelectedFile", opening the "Player" scene through Host and stepping Engine frames before
 * asserting on VaRVideoPlayer fields and scene objects. Build creates the eye cameras, the control
 * canvases, both screens with subtitle quads, and the player object. Open sets the preferences
 * before building, and Put fills the test folder with copies of the sample clips. Each test begins
 * with Host.Reset, whose returned folder holds its files, and ends by checking that Engine.errors
 * stayed empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The FULL player (VaRVideoPlayer) and its second host (VaRVideoPlayerControl).
public class PlayerTests
{
	// The player scene: its object, two screens each with a subtitle quad, eye cameras, the control canvases.
	static void Build(bool curved, bool control)
	{
		// Substring(0, 7) cuts the camera part of the path, e.g. "CamaraL/SubtitulosI" ->
		// "CamaraL", so each eye camera is tagged with its own name.
		foreach (string c in new[] { "CamaraL/SubtitulosI", "CamaraR/SubtitulosD" }) Host.Make(c).transform.parent.tag = c.Substring(0, 7);
		foreach (string c in new[] { "Canvas", "CanvasVR" }) { Host.Make(c + "/PanelControles/Pausa"); Host.Make(c + "/PanelControles/Play"); }
		// Both subtitle quads get this one material, so whatever texture the player puts on it is
		// seen through either quad.
		Material subs = new Material(Shader.Find("Subs"));
		var screens = new List<GameObject>();
		foreach (string s in new[] { "PantallaR/Subtitulos", "PantallaL/Subtitulos" })
		{
			Host.Make<MeshRenderer>(s).sharedMaterial = subs;
			GameObject screen = GameObject.Find(s.Split('/')[0]);
			screen.tag = screen.name;
			// Width 16 is the base that the height checks rely on: a 64x36 clip gives 16 * 36 / 64
			// = 9.
			screen.transform.localScale = new Vector3(16, 1, 1);
			// Only the left screen is ever curved, and only when the caller asks for it.
			Host.Make<Pantalla>(screen.name).pantallaCurva = curved && screen.name == "PantallaL";
			screens.Add(screen);
		}
		GameObject go = new GameObject("Player");
		go.SetActive(false);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Video"));
		// With control on, the player component is added disabled.
		go.AddComponent<VaRVideoPlayer>().enabled = !control;
		if (control)
		{
			var c = go.AddComponent<VaRVideoPlayerControl>();
			c.pantallas = screens;
			// Each screen's first child is its subtitle quad, in screen order: right, then left.
			c.subtitulosGO = screens.Select(s => s.transform.GetChild(0).gameObject).ToArray();
			c.subtitulos = subs;
		}
		go.SetActive(true);
	}

	static VaRVideoPlayer Open(string url, bool curved = false, bool control = false, int frames = 3)
	{
		PlayerPrefs.SetString("SelectedFile", url);
		// Sets the subtitle preference only when it is absent, so a subtitle a test has already
		// chosen survives.
		if (!PlayerPrefs.HasKey("SelectedSubtitle")) PlayerPrefs.SetString("SelectedSubtitle", null);
		Host.Open("Player", () => Build(curved, control), frames);
		return Object.FindObjectOfType<VaRVideoPlayer>();
	}

	static void Put(string dir, string clip, params string[] names)
	{
		Directory.CreateDirectory(dir);
		// Every name gets the same bytes, so a.ts, a.MOV or n.txt are copies of the given sample
		// clip.
		foreach (string n in names) File.Copy(Path.Combine(Host.Data, clip + ".mp4"), Path.Combine(dir, n));
	}

	static float ScaleY(string name) => GameObject.Find(name).transform.localScale.y;

	[Fact]
	public void PlaysALocalVideo()
	{
		string dir = Host.Reset();
		Put(dir, "wide", "a.mp4", "a.ts");
		Put(dir, "tall", "b.mp4");
		File.WriteAllText(dir + "/a.srt", "1");
		File.WriteAllText(dir + "/chosen.srt", "1");
		PlayerPrefs.SetString("SelectedSubtitle", dir + "/chosen.srt");
		VaRVideoPlayer p = Open("file://" + dir + "/a.mp4");
		Assert.True(p.ready);
		// The wide sample is 64x36, lasts 1000 and has one audio track, whose id is 2.
		Assert.Equal((64, 36, 1000, 1), (p.width, p.height, p.duracion, p.audioTracks));
		Assert.Equal(new[] { 2 }, p.audioTracksIds);
		Assert.Equal(9f, ScaleY("PantallaL"), 3);
		// The chosen subtitle file wins over the same-named a.srt beside the video.
		Assert.Equal((2, "chosen.srt"), (p.subtitleTracks, p.subtitleTracksDescription[1]));
		Assert.NotNull(p.m_Texture);
		Assert.Same(p.m_Texture, p.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
		Assert.Same(p.m_SubtitleTexture, GameObject.Find("PantallaR/Subtitulos").GetComponent<MeshRenderer>().sharedMaterial.mainTexture);

		PlayerPrefs.SetString("SelectedSubtitle", null);
		p = Open("file://" + dir + "/a.ts");
		// With no subtitle chosen, the sibling with the video's base name is loaded.
		Assert.Equal((2, "a.srt"), (p.subtitleTracks, p.subtitleTracksDescription[1]));

		// A curved left screen keeps its scale; its subtitle quad moves in front of the left eye.
		p = Open("file://" + dir + "/b.mp4", curved: true);
		Assert.Equal((36, 64, 0), (p.width, p.height, p.subtitleTracks));
		// A tall clip makes the flat right screen 16 * 64 / 36 ≈ 28.44 high.
		Assert.Equal(16f * 64 / 36, ScaleY("PantallaR"), 3);
		Assert.Equal(1f, ScaleY("PantallaL"));
		Assert.True(GameObject.Find("CamaraL/Subtitulos"));
		// The next file (a.mp4 or a.ts) finds a.srt and keeps the quads of the first start, the moved one included.
		p.NextFile();
		Engine.Frame(3);
		Assert.Equal((2, "a.srt"), (p.subtitleTracks, p.subtitleTracksDescription[1]));
		Assert.Same(GameObject.Find("CamaraL/Subtitulos"), p.subtitulosGO[1]);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void NextAndPreviousWalkTheFolderAndTheEndFollowsTheLoopMode()
	{
		string dir = Host.Reset();
		Put(dir, "wide", "c.mp4", "a.MOV", "n.txt");
		Put(dir, "tall", "b.mp4");
		// The .txt file is left out of the expected list, and the indices follow the order that
		// Directory.GetFiles returns.
		string[] clips = Directory.GetFiles(dir).Where(f => !f.EndsWith(".txt")).ToArray();
		VaRVideoPlayer p = Open("file://" + clips[0]);
		// Three steps forward wrap from the last clip to the first, and one step back wraps from
		// the first to the last.
		foreach (var (next, k) in new[] { (true, 1), (true, 2), (true, 0), (false, 2) })
		{
			if (next) p.NextFile(); else p.PreviousFile();
			string clip = clips[k];
			Assert.Equal("file://" + clip, PlayerPrefs.GetString("SelectedFile"));
			Engine.Frame(3);
			Assert.True(p.ready);
			Assert.Equal(clip.EndsWith("b.mp4") ? 36 : 64, p.width);
		}

		// About 1.5 s from the start of clip 0, which lasts 1 s.
		for (int mode = 0; mode < 3; mode++)
		{
			PlayerPrefs.SetInt("LoopMode", mode);
			p = Open("file://" + clips[0], frames: 90);
			// Loop mode 0 moves on to the next clip, and modes 1 and 2 stay on clip 0. p.path has
			// no leading slash, so one is prepended for the comparison.
			Assert.Equal(mode == 0 ? clips[1] : clips[0], "/" + p.path);
			Assert.Equal(mode == 2 ? 5 : 3, p.GetState());
			Assert.Equal(mode == 2 ? 5 : SleepTimeout.NeverSleep, Screen.sleepTimeout);
			// A position between 300 and 700 means the looped clip started again.
			if (mode == 1) Assert.InRange(p.GetSeekPosition(), 300, 700);
		}
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ControlsReachThePlayer()
	{
		string dir = Host.Reset();
		Put(dir, "wide", "a.mp4");
		// s.mp4: the same clip with its audio track handed over as a subtitle track (hdlr soun -> sbtl).
		byte[] b = File.ReadAllBytes(dir + "/a.mp4");
		"sbtl"u8.CopyTo(b.AsSpan(b.AsSpan().IndexOf("soun"u8)));
		File.WriteAllBytes(dir + "/s.mp4", b);
		VaRVideoPlayer p = Open("file://" + dir + "/a.mp4");
		p.Pause();
		// After Pause the state reads 4, and after Play it reads 3.
		Assert.Equal(4, p.GetState());
		p.Play();
		Assert.Equal(3, p.GetState());
		p.SetSeekPosition(600);
		Assert.InRange(p.GetSeekPosition(), 590, 610);
		Engine.Frame();
		// One frame later the stored position has moved on by at most 30.
		Assert.InRange(p.m_iCurrentSeekPosition, 600, 630);
		p.SetVolume(0.25f);
		Assert.Equal(0.25f, p.GetVolume());
		Assert.True(p.SetAudioTrack(p.audioTracksIds[0]));
		// An unknown id is refused, and an audio track id is not taken as a subtitle id.
		Assert.False(p.SetAudioTrack(7));
		Assert.False(p.SetSubtitleTrack(p.audioTracksIds[0]));

		p.NextFile();
		Engine.Frame(3);
		// The other file, s.mp4, reports no audio track and one subtitle track.
		Assert.Equal((0, 1), (p.audioTracks, p.subtitleTracks));
		Assert.True(p.SetSubtitleTrack(p.subtitleTracksIds[0]));
		Assert.False(p.SetSubtitleTrack(7));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AnUnplayableFileReloadsTheSceneAfterThreeSeconds()
	{
		string dir = Host.Reset();
		File.WriteAllText(dir + "/x.mp4", "not a video");
		Engine.scenes["SelectMode"] = () => { };
		int failures = 0;
		// Zero frames, so the failure listener is attached before the player runs.
		VaRVideoPlayer p = Open("file://" + dir + "/x.mp4", frames: 0);
		p.OnErrorFull = () => failures++;
		Engine.Frame(170);
		// After 170 frames the player still exists and has reported the failure once, and 20 more
		// frames destroy it.
		Assert.True(p && failures == 1);
		Engine.Frame(20);
		Assert.False(p);
		// The reload brings back the "Player" scene with build index 1.
		Assert.Equal(("Player", 1), (SceneManager.GetActiveScene().name, SceneManager.GetActiveScene().buildIndex));
		// Again with no listener.
		p = Object.FindObjectOfType<VaRVideoPlayer>();
		Engine.Frame(190);
		Assert.False(p);
		Assert.True(Object.FindObjectOfType<VaRVideoPlayer>());
		// The reloaded player has no listener, so the count stays 1 after its own failure and
		// reload.
		Assert.Equal(1, failures);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PlaysFromAShareThroughTheGateway()
	{
		string dir = Host.Reset(), root = dir + "/smb", share = root + "/host/share/dir";
		Environment.SetEnvironmentVariable("VARSMB_ROOT", root);
		Put(share, "wide", "a.mp4");
		Put(share, "tall", "b.mp4");
		File.WriteAllText(share + "/a.srt", "1\n00:00:00,000 --> 00:00:01,000\nHola\n");
		var tcp = new TcpListener(IPAddress.Loopback, 0);
		tcp.Start();
		string url = $"http://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/";
		// Binding port 0 gets a free port from the system, and stopping the listener frees it for
		// the HTTP server.
		tcp.Stop();
		var http = new HttpListener();
		http.Prefixes.Add(url);
		http.Start();
		Task.Run(() =>
		{
			while (http.IsListening)
			{
				HttpListenerContext c = http.GetContext();
				string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
				// Substring(4) drops "/smb", e.g. "/smb/host/share/dir/a.mp4" -> root +
				// "/host/share/dir/a.mp4".
				string file = root + path.Substring(4);
				// Any path outside /smb/, or any missing file, gets a 404.
				if (path.StartsWith("/smb/") && File.Exists(file)) c.Response.OutputStream.Write(File.ReadAllBytes(file));
				else c.Response.StatusCode = 404;
				c.Response.Close();
			}
		});
		try
		{
			url += "smb/host/share/dir/";
			VaRVideoPlayer p = Open(url + "a.mp4", frames: 1);
			// After one frame the remote file is still buffering, and two more frames make it
			// ready.
			Assert.True(p.buffering && !p.ready);
			Engine.Frame(2);
			Assert.True(p.ready && !p.buffering);
			Assert.Equal(64, p.width);
			Assert.Equal((2, "a.srt"), (p.subtitleTracks, p.subtitleTracksDescription[1]));
			// The share's subtitle is copied byte for byte to sub.srt in the test folder.
			Assert.Equal(File.ReadAllText(share + "/a.srt"), File.ReadAllText(dir + "/sub.srt"));
			foreach (var (step, clip) in new[] { (1, "b"), (1, "a"), (-1, "b") })
			{
				if (step > 0) p.NextFile(); else p.PreviousFile();
				// Stepping keeps the gateway URL: next goes to b, next wraps to a, and previous
				// returns to b.
				Assert.Equal(url + clip + ".mp4", PlayerPrefs.GetString("SelectedFile"));
			}
			Engine.Frame(3);
			Assert.Equal(36, p.width);
			Assert.Empty(Engine.errors);
		}
		finally { http.Close(); }
	}

	[Fact]
	public void LosingFocusWhilePlayingPausesAndShowsPlay()
	{
		string dir = Host.Reset();
		Put(dir, "wide", "a.mp4");
		VaRVideoPlayer p = Open("file://" + dir + "/a.mp4");
		GameObject[] pausa = { GameObject.Find("Canvas/PanelControles/Pausa"), GameObject.Find("CanvasVR/PanelControles/Pausa") };
		GameObject[] play = { GameObject.Find("Canvas/PanelControles/Play"), GameObject.Find("CanvasVR/PanelControles/Play") };
		// While playing the overlay shows Pausa and hides Play.
		foreach (GameObject b in play) b.SetActive(false);
		Engine.Focus(false);
		Assert.Equal(4, p.GetState());
		// Losing focus pauses the player and swaps only the desktop pair, leaving the VR buttons
		// as they were.
		Assert.Equal((false, true, true, false), (pausa[0].activeSelf, pausa[1].activeSelf, play[0].activeSelf, play[1].activeSelf));

		// Paused already: nothing more; playing again with the VR controls: those swap.
		PlayerPrefs.SetInt("VRControl", 1);
		Engine.Frame();
		Engine.Focus(false);
		// A second focus loss while already paused leaves the VR Pausa button shown.
		Assert.True(pausa[1].activeSelf);
		p.Play();
		Engine.Frame();
		Engine.Focus(false);
		Assert.Equal(4, p.GetState());
		Assert.Equal((false, true), (pausa[1].activeSelf, play[1].activeSelf));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TheSecondHostStartsRendersAndResizes()
	{
		string dir = Host.Reset();
		Put(dir, "wide", "a.mp4");
		// Opened after one frame, before the clip is ready, the subtitle quads are still hidden.
		VaRVideoPlayer p = Open("file://" + dir + "/a.mp4", control: true, frames: 1);
		var c = p.GetComponent<VaRVideoPlayerControl>();
		Assert.All(c.subtitulosGO, s => Assert.False(s.activeSelf));
		Engine.Frame(2);
		Assert.True(p.ready);
		Assert.All(c.subtitulosGO, s => Assert.True(s.activeSelf));
		Assert.NotNull(p.m_Texture);
		Assert.NotNull(p.m_SubtitleTexture);
		Assert.Same(p.m_Texture, p.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
		Assert.Same(p.m_SubtitleTexture, c.subtitulos.mainTexture);
		Assert.Equal(9f, ScaleY("PantallaR"), 3);
		// For a 64x36 clip this is 1 - 0.5625 * 200 - 25 = -136.5.
		Assert.Equal(1 - 36 / 64f * 200 - 25, GameObject.Find("SubtitulosI").transform.localPosition.y, 3);
		Assert.Equal(1 - 36 / 64f * 200 - 25, GameObject.Find("SubtitulosD").transform.localPosition.y, 3);
		Assert.Empty(Engine.errors);
	}
}
