/*
 * Plays one video through an Android Java player object and draws its frames and subtitles onto
 * scene materials. Init reads the selected file and settings from PlayerPrefs, builds the Java
 * player, lists the sibling videos for NextFile and PreviousFile, and starts Empezar. Empezar
 * waits on the player's state codes, reads size, duration and tracks, finds subtitles, then sets
 * ready. While ready, Update polls state and seek position, acts on state 6 according to loopMode,
 * and calls Render. LateUpdate then puts the textures Render produced on the screen and subtitle
 * materials. Failures while loading go through Reload, which reloads the scene.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;
using UnityEngine.SceneManagement;



public class VaRVideoPlayer : MonoBehaviour
{
	/// <summary>
	/// Init clears this list and refills it with the objects tagged PantallaR and PantallaL, in
	/// that order.
	/// </summary>
	public List<GameObject> pantallas = new List<GameObject>();

	private static bool s_bInitialised;
	/// <summary>
	/// Shared by every instance and fetched only when Init finds it still null.
	/// </summary>
	private static AndroidJavaObject s_ActivityContext = null;

	private AndroidJavaObject m_Video = null;
	private AndroidJavaObject smb = null;
	public Texture2D m_Texture;
	public  Texture2D m_SubtitleTexture;
	/// <summary>
	/// The last native texture handle seen; Render rebuilds m_Texture only when the native side
	/// reports a different positive handle.
	/// </summary>
	private int m_TextureHandle;
	private int m_subtitleTextureHandle;
	private int m_LastFrame;
	private float m_DurationMs;
	private int m_Width;
	private int m_Height;
	public string path;
	private string smbPath = null;
	/// <summary>
	/// Holds two entries when an .srt file is used: "Disable" then the file name; for embedded
	/// tracks Empezar replaces the whole array with the native descriptions.
	/// </summary>
	public string[] subtitleTracksDescription = new string[2];
	private int hwAcceleration;
	private int videoMode;
	private TextureFormat textureFormat;
	public bool network;

	public int width;
	public int height;
	/// <summary>
	/// Cached by GetDuration; GetSeekPosition and SetSeekPosition scale by it, so they depend on
	/// GetDuration having run for the current file.
	/// </summary>
	public int duracion;
	public int audioTracks = 0;
	public int[] audioTracksIds;
	public string[] audioTracksDescription;
	public int subtitleTracks;
	public int[] subtitleTracksIds;

	public List<GameObject> subtitulosGO = new List<GameObject>();
	/// <summary>
	/// Playlist for NextFile and PreviousFile: the videos in the current file's folder or SMB
	/// share, in the form Init builds; currentIndex points into it.
	/// </summary>
	private List<string> pathFiles = new List<string>();
	private string subtitlePath;

	public delegate void VideoReady();
	public VideoReady OnReadyFull;

	public delegate void VideoError();
	public VideoError OnErrorFull;

	/// <summary>
	/// Same units as GetDuration; Update refreshes it in states 3 and 4.
	/// </summary>
	public int m_iCurrentSeekPosition;
	public bool ready = false;
	private Material material;
	private Material subtitulos;
	private string pathDirectory;
	private int currentIndex;
	/// <summary>
	/// Read in Init; chooses what Update does on state 6: 0 moves to the next file, 1 replays, 2
	/// unloads.
	/// </summary>
	public int loopMode;
	private int intentos;
	/// <summary>
	/// Only Reload sets this; Empezar's size-polling loop stops once it is true.
	/// </summary>
	private bool error;
	public bool renderFrame;

	private int currentState;
	private int oldSeekPosition;
	public bool buffering;
	/// <summary>
	/// Counts consecutive Update frames with an unchanged seek position.
	/// </summary>
	private int bufferCheck;
	

	// Use this for initialization
	void Start()
	{
		Init();
		StartCoroutine(StartSubtitles());
	}

	private IEnumerator StartSubtitles()
	{
		// The quads are collected on the first run only: a curved screen's quad is moved under its
		// eye camera below, so on next, previous or a replay child 0 is no longer that quad.
		if (subtitulosGO.Count == 0)
		foreach (GameObject p in pantallas)
		{
			// Child 0 of each screen is taken as its subtitle quad.
			subtitulosGO.Add(p.transform.GetChild(0).gameObject);
			if (p.GetComponent<Pantalla>().pantallaCurva)
			{
				if(p.tag == "PantallaL")
				{
					GameObject go = p.transform.GetChild(0).gameObject;
					// As a child of the eye camera the quad moves with it, 0.895 units along its
					// forward axis and with no local rotation.
					go.transform.parent = GameObject.FindGameObjectWithTag("CamaraL").transform;
					go.transform.localEulerAngles = Vector3.zero;
					go.transform.localPosition = Vector3.forward * 0.895f;
				}
				else
				{
					GameObject go = p.transform.GetChild(0).gameObject;
					go.transform.parent = GameObject.FindGameObjectWithTag("CamaraR").transform;
					go.transform.localEulerAngles = Vector3.zero;
					go.transform.localPosition = Vector3.forward * 0.895f;
				}
				
			}
		}
		foreach (var go in subtitulosGO)
			go.SetActive(false);
		// This is a shared material, so the subtitle texture LateUpdate assigns to it shows on
		// every quad that uses it.
		subtitulos = subtitulosGO[0].GetComponent<MeshRenderer>().sharedMaterial;
		ready = false;
	

		// The quads stay hidden, checked once per frame, until the native side reports subtitles
		// ready.
		while (!SubtitlesReady())
		{
			yield return new WaitForEndOfFrame();
		}
		foreach (var go in subtitulosGO)
			go.SetActive(true);
	}
	public void Init()
	{
		// Update's loop mode 2 sets a finite timeout again.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		material = gameObject.GetComponent<MeshRenderer>().sharedMaterial;

		pantallas.Clear();
		pantallas.Add(GameObject.FindGameObjectWithTag("PantallaR"));
		pantallas.Add(GameObject.FindGameObjectWithTag("PantallaL"));


		if (s_ActivityContext == null)
		{
			// Get the current activity context
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (jc != null)
			{
				s_ActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}
		// The player of the previous file (next, previous or a replay) is released first.
		if (m_Video != null) m_Video.Dispose();
		m_Video = new AndroidJavaObject("com.EasyMovieTexture.VideoPlayer");

		hwAcceleration = PlayerPrefs.GetInt("HardwareAcceleration", 1);
		videoMode = PlayerPrefs.GetInt("VideoMode", 1);
		path = PlayerPrefs.GetString("SelectedFile", null);
		// An http URL marks network playback and creates a fresh SMB helper, which ListFiles
		// needs.
		if (path.StartsWith("http:", StringComparison.OrdinalIgnoreCase))
		{
			network = true;
			if (smb != null) smb.Dispose();
			smb = new AndroidJavaObject("com.var.smb.VaRSMB");
		}
		else
		{
			network = false;
		}

		// Cache, encoding and texture options go to the new player before Initialise; the media
		// player is created after it.
		SetNetworkCache(PlayerPrefs.GetFloat("NetworkCaching", 3.0f));
		SetEncoding(PlayerPrefs.GetString("SelectedEncoding", null));
		SetOptions(videoMode);
		if (m_Video != null)
		{
			// call its initialise method
			m_Video.Call("Initialise", new object[] { s_ActivityContext});
		}

		//Seteo los parametros del reproductor
		if (!network)
		{
			if (path.StartsWith("file:"))
				path = path.Substring(8);
			CreateMediaPlayer(path);
			SetHWAcceleration(hwAcceleration);
		}
		else
		{
			CreateMediaPlayer(path);
			SetHWAcceleration(hwAcceleration);
		}
		if (!network)
		{
			pathDirectory = Path.GetDirectoryName(path);
			// Keeps files whose extension, in any letter case, is one of the listed video types.
			pathFiles = Directory.GetFiles(pathDirectory, "*").Where(s => s.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".mkv", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".3gp", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".mov", StringComparison.OrdinalIgnoreCase)
																	|| s.EndsWith(".flv", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".mpg", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".ts", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".vob", StringComparison.OrdinalIgnoreCase)
																	|| s.EndsWith(".wmv", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".asf", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".avi", StringComparison.OrdinalIgnoreCase)).ToList();

			currentIndex = pathFiles.IndexOf(path);

			for (int i = 0; i < pathFiles.Count; i++)
			{
				pathFiles[i] = "file:///" + pathFiles[i];
			}

		}
		else
		{
			Uri uri = new Uri(path);
			// Only a URL whose path starts with /smb yields a folder to list; otherwise the
			// playlist stays as it was.
			if (uri.LocalPath.StartsWith("/smb"))
			{
				smbPath = Path.GetDirectoryName(uri.LocalPath) + "/";
			}

			if (smbPath != null)
			{
				if (smbPath.Length > 0 && smbPath.StartsWith("/smb"))
				{
					smbPath = "smb://" + smbPath.Substring(5, smbPath.Length - 5);
				}
				pathFiles = ListFiles(smbPath).Where(s => s.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".mkv", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".3gp", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".mov", StringComparison.OrdinalIgnoreCase)
					|| s.EndsWith(".flv", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".mpg", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".ts", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".vob", StringComparison.OrdinalIgnoreCase)
					|| s.EndsWith(".wmv", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".asf", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".avi", StringComparison.OrdinalIgnoreCase)).ToList();

				for (int i = 0; i < pathFiles.Count; i++)
				{
					Uri uriAux = new Uri(pathFiles[i]);
					pathFiles[i] = uri.Scheme + "://" + uri.Host + ":" + uri.Port + "/" + uriAux.Scheme + "/" + uriAux.Host + uriAux.LocalPath;
				}

				currentIndex = pathFiles.IndexOf(path);
			}
		}

		loopMode = PlayerPrefs.GetInt("LoopMode", 0);

		StartCoroutine(Empezar());
	}
	public string[] ListFiles(string path)
	{
		// Only works after Init has created smb for an http path.
		return smb.Call<string[]>("ListFiles", new object[] { path });
	}

	public void NextFile()
	{
		if (pathFiles.Count > 0)
		{

			// Wraps around, e.g. with three files index 2 goes back to 0.
			if (currentIndex < pathFiles.Count - 1)
			{
				currentIndex++;
			}
			else
			{
				currentIndex = 0;
			}
			// Init reads the file to open from this key, so it is written before the reload,
			// unescaped.
			PlayerPrefs.SetString("SelectedFile", Uri.UnescapeDataString(pathFiles[currentIndex]));

			// Stops the old file's loading and subtitle coroutines before the player is unloaded
			// and rebuilt.
			StopAllCoroutines();

			Unload();
			Init();
			StartCoroutine(StartSubtitles());

		}

	}

	public void PreviousFile()
	{
		if (pathFiles.Count > 0)
		{

			if (currentIndex > 0)
			{
				currentIndex--;
			}
			else
			{
				// From index 0 it wraps to the last entry.
				currentIndex = pathFiles.Count - 1;
			}

			PlayerPrefs.SetString("SelectedFile", Uri.UnescapeDataString(pathFiles[currentIndex]));

			StopAllCoroutines();

			Unload();
			Init();
			StartCoroutine(StartSubtitles());
		}
	}

	private IEnumerator Empezar()
	{
		intentos = 0;
		//Esperar a que cargue el media

		while (GetState() != 0)
		{
			yield return new WaitForEndOfFrame();
			// Each wait checks once per frame; state 6 at any point hands over to Reload and ends
			// this coroutine.
			if (GetState() == 6)
			{
				StartCoroutine(Reload());
				yield break;
			}
		}

		if (!network)
		{
			ParseMedia();
		}
		else
		{
			ParseMediaNetwork();
			// buffering stays raised until loading finishes below.
			buffering = true;
		}
		Play();

		// These are read once, just after Play, and are not read again after the size wait below;
		// VaRVideoPlayerControl.Resize uses them.
		width = Call_GetVideoWidth();
		height = Call_GetVideoHeight();

		//esperar a que comienze a reproducir
		
		while (GetState() != 3)
		{
			yield return new WaitForEndOfFrame();
			if (GetState() == 6)
			{
				StartCoroutine(Reload());
				yield break;
			}
		}

		// Polls every 0.25 s until width and duration are both positive, parsing network media
		// again on each pass; state 6 or 50 tries, about 12.5 s, hands over to Reload.
		while ((Call_GetVideoWidth() <= 0 || GetDuration() <= 0))
		{
			if (network)
			{
				ParseMediaNetwork();
			}
			yield return new WaitForSeconds(0.25f);

			Debug.Log("SIZE: " + Call_GetVideoWidth() + " TRACKS: " + CheckTracksIds() + " DURACION: " + GetDuration());
			intentos++;

			if(GetState() == 6 || intentos >= 50)
			{
				StartCoroutine(Reload());
				yield break;
			}

			if (error) break;
		}

		audioTracks = GetAudioTracks();
		// Track ids and descriptions are read only when the native side confirms ids are
		// available.
		if (CheckTracksIds())
		{
			audioTracksIds = GetTracksIds();
			audioTracksDescription = GetTracksDescription();
		}

		

		subtitlePath = PlayerPrefs.GetString("SelectedSubtitle", null);

		// A subtitle file picked by the user comes before embedded tracks and before an .srt
		// beside the video.
		if (subtitlePath.Length > 0)
		{			
			SetSubtitleFile(subtitlePath);
			subtitleTracks = 2;
			subtitleTracksDescription[0] = "Disable";
			subtitleTracksDescription[1] = Path.GetFileName(subtitlePath);
		}
		else
		{
			subtitleTracks = GetSubtitleTracks();
			if (subtitleTracks > 0)
			{
				subtitleTracksIds = GetSubtitleTracksIds();
				subtitleTracksDescription = GetSubtitleTracksDescription();
			}
			else
			{
				
				subtitlePath = path;
				// Swaps whatever follows the last dot, the extension, for srt, e.g. movie.mkv and
				// movie.ts both become movie.srt.
				subtitlePath = subtitlePath.Substring(0, subtitlePath.LastIndexOf('.') + 1) + "srt";

				if (network)
				{
					// Downloads the .srt, saves it as sub.srt in persistentDataPath over any
					// earlier copy, and gives that local path to SetSubtitleFile.
					WWW www = new WWW(subtitlePath);
					yield return www;

					if (!string.IsNullOrEmpty(www.error))
					{
						Debug.Log(www.error);
					}
					else
					{
						string fullPath = Path.Combine(Application.persistentDataPath, "sub.srt");
						File.WriteAllBytes(fullPath, www.bytes);
						SetSubtitleFile(fullPath);
						subtitleTracks = 2;
						subtitleTracksDescription[0] = "Disable";
						subtitleTracksDescription[1] = Path.GetFileName(subtitlePath);
					}
				}
				else
				{
					// A path with no dot ends up as just "srt" here.
					if (File.Exists(subtitlePath))
					{
						SetSubtitleFile(subtitlePath);
						subtitleTracks = 2;
						subtitleTracksDescription[0] = "Disable";
						subtitleTracksDescription[1] = Path.GetFileName(subtitlePath);
					}
					else
					{
						subtitleTracks = 0;
					}
				}
			}
		}
		// Screens are scaled before ready is set and OnReadyFull handlers run.
		Resize();
		ready = true;
		if (OnReadyFull != null) OnReadyFull();

		buffering = false;
		//Para mejorar el estado de los frames al principio
		SetQualityReduction(0f);
		// The native quality value is 0 for the first second after ready and 1.0 from then on.
		yield return new WaitForSeconds(1.0f);
		SetQualityReduction(1.0f);
	}

	public IEnumerator Reload()
	{
		// Error listeners run first; clearing ready stops Update from polling or rendering.
		if (OnErrorFull != null) OnErrorFull();

		Unload();
		ready = false;
		error = true;

		yield return new WaitForSeconds(3.0f);
		// After the 3 s pause the active scene is loaded again by its build index.
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		StopAllCoroutines();
		
	}

	public bool GetSurfaceState()
	{
		return m_Video.Call<bool>("GetSurfaceState");
	}

	public void Render()
	{

			if (m_Video != null)
			{
			
			// Unity's cached graphics state is discarded around the native draw so Unity does not
			// rely on state the plugin may have changed.
			GL.InvalidateState();
			renderFrame = m_Video.Call<bool>("Render");
			GL.InvalidateState();
			
				int textureHandle = m_Video.Call<int>("GetTextureHandle");
				// The video texture is rebuilt only for a new positive handle, using the current
				// video size and the format chosen by SetOptions.
				if (textureHandle > 0 && textureHandle != m_TextureHandle)
				{
					m_TextureHandle = textureHandle;
					m_Width = Call_GetVideoWidth();
					m_Height = Call_GetVideoHeight();
					m_Texture = Texture2D.CreateExternalTexture(m_Width, m_Height, textureFormat, false, false, new IntPtr(textureHandle));
					m_Texture.filterMode = FilterMode.Point;
					m_Texture.wrapMode = TextureWrapMode.Clamp;
				
			}


			int subtitleTextureHandle = m_Video.Call<int>("GetSubtitleTextureHandle");
				if (subtitleTextureHandle > 0 && subtitleTextureHandle != m_subtitleTextureHandle)
				{
					m_subtitleTextureHandle = subtitleTextureHandle;
					m_Width = Call_GetVideoWidth();
					m_Height = Call_GetVideoHeight();
					m_SubtitleTexture = Texture2D.CreateExternalTexture(1, 1, TextureFormat.RGBA32, false, false, new IntPtr(subtitleTextureHandle));
				}
			}
	}

	private void Resize()
	{
		// Height over width, e.g. 1920x1080 gives 0.5625, so a flat screen 4 wide is set 2.25
		// tall; curved screens keep their scale.
		float x = ((float)Call_GetVideoHeight() / (float)Call_GetVideoWidth());


		for (int i = 0; i < pantallas.Count; i++)
		{
			if (!pantallas[i].GetComponent<Pantalla>().pantallaCurva)
			{
				pantallas[i].transform.localScale = new Vector3(pantallas[i].transform.localScale.x, pantallas[i].transform.localScale.x * x, pantallas[i].transform.localScale.z);
			}
		}
	}

	private void SetNetworkCache(float cache)
	{
		// Seconds are rounded to a whole number before scaling, e.g. 3.0 gives 3000 ms, and 2.5
		// gives 2000 because Convert rounds halves to even.
		int cacheMs = Convert.ToInt32(cache) * 1000;
		m_Video.Call("SetNetworkCache", cacheMs);
	}

	public void SetQualityReduction(float imageResolution)
	{
		m_Video.Call("SetQualityReduction", imageResolution);
	}

	private void SetOptions(int videoMode)
	{
		// Each mode sets the texture format Render uses; any other value skips the native call and
		// leaves the format unchanged.
		if (videoMode == 0)
		{
			m_Video.Call("SetOptions", videoMode);
			textureFormat = TextureFormat.RGB24;
		}
		else if (videoMode == 1)
		{
			m_Video.Call("SetOptions", videoMode);
			textureFormat = TextureFormat.RGB565;
		}
		else if (videoMode == 2)
		{
			m_Video.Call("SetOptions", videoMode);
			textureFormat = TextureFormat.YUY2;
		}
	}


	public void CreateMediaPlayer(String path)
	{
		m_Video.Call("CreateMediaPlayer", path);
	}

	private void SetHWAcceleration(int hwAcceleration)
	{
		m_Video.Call("SetHWAcceleration", hwAcceleration);
	}

	private void ResetMedia()
	{
		m_Video.Call("ResetMedia");
	}

	private void ParseMedia()
	{
			m_Video.Call("ParseMedia");
	}

	private bool ParseMediaNetwork()
	{
			return m_Video.Call<bool>("ParseMediaNetwork");

	}

	private bool IsParsed()
	{
		return m_Video.Call<bool>("IsParsed");
	}

	public int Call_GetVideoWidth()
	{
		return m_Video.Call<int>("GetVideoWidth");
	}

	public int Call_GetVideoHeight()
	{
		return m_Video.Call<int>("GetVideoHeight");
	}

	public int Call_GetVideoSarDen()
	{
		return m_Video.Call<int>("GetVideoSarDen");
	}

	public int Call_GetVideoSarNum()
	{
		return m_Video.Call<int>("GetVideoSarNum");
	}

	public void Play()
	{
			m_Video.Call("Play");
	}

	public void Pause()
	{
			m_Video.Call("Pause");
	}

	public int GetDuration()
	{
		duracion = m_Video.Call<int>("GetDuration");
		return duracion;
	}

	public int GetSeekPosition()
	{
		// The native value is a fraction of the length, e.g. 0.25 with duracion 120000 returns
		// 30000.
		return Convert.ToInt32(m_Video.Call<float>("GetSeekPosition") * duracion);
	}

	public void SetSeekPosition(int position)
	{
		float porcentaje = (float)position / (float)duracion;

		// A zero or negative position is sent as 0.000001 rather than 0.
		if (porcentaje <= 0f)
		{
			m_Video.Call("SetSeekPosition", 0.000001f);
		}
		else
		{
			m_Video.Call("SetSeekPosition", porcentaje);
		}
	}

	public int GetState()
	{
		return m_Video.Call<int>("GetState");
	}

	public float GetVolume()
	{
		return m_Video.Call<float>("GetVolume");
	}

	public void SetVolume(float volume)
	{
		m_Video.Call("SetVolume", volume);
	}

	private int GetAudioTracks()
	{
		return m_Video.Call<int>("GetAudioTracks");
	}

	private string[] GetTracksDescription()
	{
		return m_Video.Call<string[]>("GetTracksDescription");
	}

	public bool CheckTracksIds()
	{
		return m_Video.Call<bool>("CheckTracksIds");
	}

	public int[] GetTracksIds()
	{
		return m_Video.Call<int[]>("GetTracksIds");
	}

	public bool SetAudioTrack(int track)
	{
		return m_Video.Call<bool>("SetAudioTrack", track);
	}

	public void SetEncoding(String encoding)
	{
		m_Video.Call("SetEncoding", encoding);
	}

	public int GetSubtitleTracks()
	{
		return m_Video.Call<int>("GetSubtitleTracks");
	}

	private string[] GetSubtitleTracksDescription()
	{
		return m_Video.Call<string[]>("GetSubtitleTracksDescription");
	}

	public int[] GetSubtitleTracksIds()
	{
		return m_Video.Call<int[]>("GetSubtitleTracksIds");
	}

	public bool SetSubtitleTrack(int track)
	{
		return m_Video.Call<bool>("SetSubtitleTrack", track);
	}

	public bool SetSubtitleFile(string subtitlePath)
	{
		return m_Video.Call<bool>("SetSubtitleFile", subtitlePath);
	}

	public bool SubtitlesReady()
	{
		return m_Video.Call<bool>("SubtitlesReady");
	}


	public void Unload()
	{
		// Clearing ready first stops Update from calling into the player after it is unloaded.
		ready = false;
		m_Video.Call("UnLoad");
	}

	void Update()
	{


		if (ready)
		{
			currentState = GetState();
			if (currentState == 6)
			{
				// Each branch stops the coroutines first; modes 0 and 1 rebuild the player through
				// Init.
				switch (loopMode)
				{
					case 0:
						StopAllCoroutines();
						NextFile();
						break;
					case 1:
						StopAllCoroutines();

						Unload();
						Init();
						StartCoroutine(StartSubtitles());
						break;
					case 2:
						StopAllCoroutines();

						Unload();
						// Replaces the NeverSleep set in Init with a 5 second timeout; ready is
						// now false, so Update stops here.
						Screen.sleepTimeout = 5;
						break;
				}
			}

			if (currentState == 3 || currentState == 4)
			{
				m_iCurrentSeekPosition = GetSeekPosition();
			}

			// Because && binds tighter than ||, this runs for a network file in state 3 or for any
			// file in state 1.
			if (network && currentState == 3 || currentState == 1)
			{
				if (m_iCurrentSeekPosition == oldSeekPosition)
				{
					bufferCheck++;
					// More than 60 frames without movement, about one second at 60 fps, flags
					// buffering; any change clears it.
					if (bufferCheck > 60)
					{
						buffering = true;
					}
				}
				else
				{
					buffering = false;
					bufferCheck = 0;
				}
				oldSeekPosition = m_iCurrentSeekPosition;

			}

				Render();
		}
	}
	private void LateUpdate()
	{
		// Runs after Update's Render, and only when the last native Render returned true.
		if (renderFrame)
		{
			material.mainTexture = m_Texture;
			subtitulos.mainTexture = m_SubtitleTexture;
		}
		
	}

	void OnApplicationFocus(bool focusStatus)
	{
		// currentState is the value last read in Update, so only losing focus in state 3 pauses.
		if (focusStatus == false && currentState == 3)
		{
			Pause();
			

			// The VRControl setting picks which canvas gets its pause button hidden and play
			// button shown.
			if (PlayerPrefs.GetInt("VRControl", 0) == 1)
			{
				GameObject.Find("CanvasVR/PanelControles/Pausa").SetActive(false);
				GameObject.Find("CanvasVR/PanelControles").transform.Find("Play").gameObject.SetActive(true);
			}
			else
			{
				GameObject.Find("Canvas/PanelControles/Pausa").SetActive(false);
				GameObject.Find("Canvas/PanelControles").transform.Find("Play").gameObject.SetActive(true);
			}
		}
	}
}
