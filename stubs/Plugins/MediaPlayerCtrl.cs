// Stands for MediaPlayerCtrl, the LITE player plugin's component (with the project's additions UILite calls), on the native video player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using NativePlayer = com.EasyMovieTexture.VideoPlayer;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public delegate void VideoReady();
	public delegate void VideoError(int code);

	public List<GameObject> pantallas = new List<GameObject>();
	public int loopMode;
	public int m_iCurrentSeekPosition;
	public MEDIAPLAYER_STATE m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
	public VideoReady OnReady;
	public VideoError OnVideoErrorLite;

	// Android MediaPlayer error codes: file missing or unreadable, or not a playable video.
	const int MEDIA_ERROR_IO = -1004, MEDIA_ERROR_UNSUPPORTED = -1010;
	static readonly string[] videoExtensions = { ".mp4", ".mkv", ".3gp", ".mov", ".flv", ".mpg", ".ts", ".vob", ".wmv", ".asf", ".avi" };

	NativePlayer m_Video;
	string path;
	bool ready;
	int textureHandle;
	Texture2D texture;

	void Start()
	{
		pantallas.Clear();
		pantallas.Add(GameObject.FindGameObjectWithTag("PantallaR"));
		pantallas.Add(GameObject.FindGameObjectWithTag("PantallaL"));
		loopMode = PlayerPrefs.GetInt("LoopMode", 0);
		Open(PlayerPrefs.GetString("SelectedFile", ""));
	}

	// Opens a file (with or without "file://") on a new native player and plays it; the volume carries over.
	void Open(string file)
	{
		float volume = m_Video != null ? m_Video.GetVolume() : 1f;
		if (m_Video != null) m_Video.UnLoad();
		path = file.StartsWith("file://") ? file.Substring(7) : file;
		m_Video = new NativePlayer();
		m_Video.CreateMediaPlayer(path);
		m_Video.SetVolume(volume);
		m_Video.ParseMedia();
		ready = false;
		textureHandle = 0;
		m_iCurrentSeekPosition = 0;
		m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
		m_Video.Play();
	}

	void Update()
	{
		if (m_Video == null) return;
		int state = m_Video.GetState();
		if (state == 5) { m_CurrentState = MEDIAPLAYER_STATE.STOPPED; return; }
		if (!ready)
		{
			if (!m_Video.IsParsed() || state == 6)
			{
				if (m_CurrentState != MEDIAPLAYER_STATE.ERROR)
				{
					m_CurrentState = MEDIAPLAYER_STATE.ERROR;
					// The native stub gives no reason for a failed parse. So the code only tells a
					// missing file (IO) apart from any other failure, which counts as unsupported.
					if (OnVideoErrorLite != null) OnVideoErrorLite(File.Exists(path) ? MEDIA_ERROR_UNSUPPORTED : MEDIA_ERROR_IO);
				}
				return;
			}
			if (state != 3 || m_Video.GetVideoWidth() <= 0) return;
			ready = true;
			m_CurrentState = MEDIAPLAYER_STATE.READY;
			if (OnReady != null) OnReady();
			state = m_Video.GetState();
		}
		if (state == 6)
		{
			if (m_CurrentState == MEDIAPLAYER_STATE.END) return;
			m_iCurrentSeekPosition = m_Video.GetDuration();
			if (loopMode == 1) Open(path);
			else if (loopMode == 2 || !Step(1)) m_CurrentState = MEDIAPLAYER_STATE.END;
			return;
		}
		if (state == 3) m_CurrentState = MEDIAPLAYER_STATE.PLAYING;
		else if (state == 4) m_CurrentState = MEDIAPLAYER_STATE.PAUSED;
		if (state == 3 || state == 4) m_iCurrentSeekPosition = Mathf.RoundToInt(m_Video.GetSeekPosition() * m_Video.GetDuration());

		if (m_Video.Render())
		{
			int handle = m_Video.GetTextureHandle();
			if (handle > 0 && handle != textureHandle)
			{
				textureHandle = handle;
				// The handle is a counter from the native stub rather than a real native texture
				// pointer.
				texture = Texture2D.CreateExternalTexture(m_Video.GetVideoWidth(), m_Video.GetVideoHeight(), TextureFormat.RGBA32, false, false, new IntPtr(handle));
			}
			if (texture == null) return;
			foreach (GameObject p in pantallas)
			{
				Renderer r = p ? p.GetComponent<Renderer>() : null;
				if (r && r.sharedMaterial) r.sharedMaterial.mainTexture = texture;
			}
		}
	}

	// Moves through the videos of the current file's folder (wrapping), stores and plays the new one.
	bool Step(int step)
	{
		string dir = Path.GetDirectoryName(path);
		if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return false;
		List<string> files = Directory.GetFiles(dir).Where(f => videoExtensions.Any(e => f.EndsWith(e, StringComparison.OrdinalIgnoreCase))).ToList();
		if (files.Count == 0) return false;
		int i = files.IndexOf(path);
		i = i < 0 ? (step > 0 ? 0 : files.Count - 1) : (i + step + files.Count) % files.Count;
		PlayerPrefs.SetString("SelectedFile", "file://" + files[i]);
		Open(files[i]);
		return true;
	}

	public void NextFile() { Step(1); }
	public void PreviousFile() { Step(-1); }

	public void Play() { if (m_Video != null) m_Video.Play(); }

	public void Pause() { if (m_Video != null) m_Video.Pause(); }

	public void SeekTo(int ms)
	{
		int duration = GetDuration();
		if (duration <= 0) return;
		m_Video.SetSeekPosition(Mathf.Clamp01((float)ms / duration));
		m_iCurrentSeekPosition = Mathf.Clamp(ms, 0, duration);
	}

	public void UnLoad()
	{
		if (m_Video == null) return;
		m_Video.UnLoad();
		ready = false;
		m_CurrentState = MEDIAPLAYER_STATE.STOPPED;
	}

	public int GetDuration() { return m_Video != null ? m_Video.GetDuration() : 0; }
	public float GetVolume() { return m_Video != null ? m_Video.GetVolume() : 1f; }
	public void SetVolume(float volume) { if (m_Video != null) m_Video.SetVolume(volume); }
	public int GetVideoWidth() { return m_Video != null ? m_Video.GetVideoWidth() : 0; }
	public int GetVideoHeight() { return m_Video != null ? m_Video.GetVideoHeight() : 0; }
}
