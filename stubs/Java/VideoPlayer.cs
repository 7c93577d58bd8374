// Stand-in for the native video player (a device): it reads the MP4 boxes and plays along with Time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace com.EasyMovieTexture
{
	public class VideoPlayer
	{
		static readonly HttpClient http = new HttpClient();
		static int lastHandle;

		public object activity;
		public string path;
		public int hwAcceleration;
		public int networkCache;
		public string encoding;
		public int options;
		public float qualityReduction;
		public int audioTrack = -1;
		public int subtitleTrack = -1;
		public string subtitleFile;

		int state;
		float volume = 1f;
		Mp4Info media;
		int textureHandle, subtitleHandle;
		float positionMs, markTime; // position at the last play/pause/seek, and Time.time then

		public void Initialise(object activity) { this.activity = activity; }

		public void CreateMediaPlayer(string path)
		{
			this.path = path;
			ResetMedia();
		}

		/// <summary>
		/// These settings are only stored. No code in this stub reads them back, so they change
		/// neither parsing nor playback.
		/// </summary>
		public void SetHWAcceleration(int value) { hwAcceleration = value; }
		public void SetNetworkCache(int ms) { networkCache = ms; }
		public void SetEncoding(string value) { encoding = value; }
		public void SetOptions(int value) { options = value; }
		public void SetQualityReduction(float value) { qualityReduction = value; }

		public void ResetMedia()
		{
			media = null;
			textureHandle = subtitleHandle = 0;
			audioTrack = subtitleTrack = -1;
			subtitleFile = null;
			positionMs = 0;
			state = 0;
		}

		public void ParseMedia()
		{
			try
			{
				// Only the MP4/QuickTime box structure is read. A file in another container, or
				// one that cannot be opened, leaves media null, and the next Play goes straight to
				// state 6.
				using (FileStream fs = File.OpenRead(path))
					SetMedia(Mp4Info.Parse(fs));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException) { }
		}

		public bool ParseMediaNetwork()
		{
			if (media != null)
				return true;
			try
			{
				// The whole file is downloaded into memory before parsing. Nothing streams, and
				// networkCache plays no part.
				byte[] data = http.GetByteArrayAsync(path).GetAwaiter().GetResult();
				SetMedia(Mp4Info.Parse(new MemoryStream(data)));
			}
			catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is UriFormatException || e is OperationCanceledException) { }
			return media != null;
		}

		void SetMedia(Mp4Info info)
		{
			if (info == null)
				return;
			media = info;
			// These handles are only counters shared by all players, not native textures. No frame
			// is ever decoded into them, unlike with a device player.
			textureHandle = ++lastHandle;
			subtitleHandle = ++lastHandle;
			if (media.audio.Count > 0) audioTrack = media.audio[0].id;
		}

		public bool IsParsed() { return media != null; }
		public int GetVideoWidth() { return media != null ? media.width : 0; }
		public int GetVideoHeight() { return media != null ? media.height : 0; }
		public int GetVideoSarNum() { return 1; }
		public int GetVideoSarDen() { return 1; }

		// Moves the position on with Time.time while playing and ends the media at its duration.
		void Tick()
		{
			// The position follows game time instead of decoded frames. For example, playing from
			// markTime 2.0 to Time.time 2.5 adds 500 ms.
			float now = UnityEngine.Time.time;
			if (state == 1 && now > markTime) { state = 3; markTime = now; }
			if (state != 3)
				return;
			positionMs += (now - markTime) * 1000f;
			markTime = now;
			if (media.durationMs > 0 && positionMs >= media.durationMs)
			{
				positionMs = media.durationMs;
				state = 6;
			}
		}

		public void Play()
		{
			Tick();
			if (media == null)
			{
				state = 6;
				return;
			}
			if (state == 6)
				positionMs = 0;
			markTime = UnityEngine.Time.time;
			state = state == 0 ? 1 : 3; // the first Play opens the media (1) and plays from the next frame, as the device does
		}

		public void Pause()
		{
			Tick();
			if (media != null && state != 5 && state != 6)
				state = 4;
		}

		public int GetDuration() { return media != null ? media.durationMs : 0; }

		public float GetSeekPosition()
		{
			Tick();
			return media != null && media.durationMs > 0 ? positionMs / media.durationMs : 0f;
		}

		public void SetSeekPosition(float share)
		{
			Tick();
			if (media == null)
				return;
			positionMs = Math.Clamp(share, 0f, 1f) * media.durationMs;
			markTime = UnityEngine.Time.time;
		}

		public int GetState() { Tick(); return state; }

		public float GetVolume() { return volume; }
		public void SetVolume(float value) { volume = Math.Clamp(value, 0f, 1f); }

		public int GetAudioTracks() { return media != null ? media.audio.Count : 0; }
		public string[] GetTracksDescription() { return Descriptions(media?.audio); }
		public bool CheckTracksIds() { return GetAudioTracks() > 0; }
		public int[] GetTracksIds() { return Ids(media?.audio); }

		public bool SetAudioTrack(int id)
		{
			if (Array.IndexOf(GetTracksIds(), id) < 0)
				return false;
			audioTrack = id;
			return true;
		}

		public int GetSubtitleTracks() { return media != null ? media.subtitles.Count : 0; }
		public string[] GetSubtitleTracksDescription() { return Descriptions(media?.subtitles); }
		public int[] GetSubtitleTracksIds() { return Ids(media?.subtitles); }

		public bool SetSubtitleTrack(int id)
		{
			if (Array.IndexOf(GetSubtitleTracksIds(), id) < 0)
				return false;
			subtitleTrack = id;
			subtitleFile = null;
			return true;
		}

		public bool SetSubtitleFile(string path)
		{
			if (!File.Exists(path))
				return false;
			subtitleFile = path;
			subtitleTrack = -1;
			return true;
		}

		public bool SubtitlesReady() { return GetState() == 3; }

		public void UnLoad()
		{
			Tick();
			media = null;
			textureHandle = subtitleHandle = 0;
			state = 5;
		}

		public bool Render() { int s = GetState(); return s == 3 || s == 4; }
		public int GetTextureHandle() { return media != null ? textureHandle : 0; }
		public int GetSubtitleTextureHandle() { return GetState() == 3 ? subtitleHandle : 0; }
		public bool GetSurfaceState() { return true; }

		static string[] Descriptions(List<Mp4Info.Track> tracks)
		{
			if (tracks == null) return new string[0];
			string[] r = new string[tracks.Count];
			for (int i = 0; i < r.Length; i++)
				r[i] = tracks[i].name.Length > 0 ? tracks[i].name : "Track " + (i + 1);
			return r;
		}

		static int[] Ids(List<Mp4Info.Track> tracks)
		{
			if (tracks == null) return new int[0];
			int[] r = new int[tracks.Count];
			for (int i = 0; i < r.Length; i++)
				r[i] = tracks[i].id;
			return r;
		}
	}

	// What the player reads from an MP4 file's boxes: moov/mvhd, and each moov/trak's tkhd and mdia/hdlr.
	internal class Mp4Info
	{
		internal class Track { public int id; public string name; }

		public int width, height, durationMs;
		public List<Track> audio = new List<Track>(), subtitles = new List<Track>();

		// Null when the stream is not MP4 or has no moov box.
		internal static Mp4Info Parse(Stream s)
		{
			long pos = 0, len = s.Length;
			byte[] h = new byte[16];
			while (pos + 8 <= len)
			{
				s.Position = pos;
				if (!ReadFull(s, h, 0, 8)) return null;
				long size = U32(h, 0);
				int header = 8;
				if (size == 1)
				{
					if (!ReadFull(s, h, 8, 8)) return null;
					size = (long)U64(h, 8);
					header = 16;
				}
				else if (size == 0)
					size = len - pos;
				if (size < header || size > len - pos) return null;
				if (Type(h, 4) == "moov")
				{
					if (size - header > int.MaxValue) return null;
					byte[] moov = new byte[size - header];
					return ReadFull(s, moov, 0, moov.Length) ? FromMoov(moov) : null;
				}
				pos += size;
			}
			return null;
		}

		static Mp4Info FromMoov(byte[] b)
		{
			Mp4Info info = new Mp4Info();
			foreach (var (type, c, end) in Boxes(b, 0, b.Length))
			{
				if (type == "mvhd" && end - c >= 32)
				{
					bool v1 = b[c] == 1;
					long timescale = U32(b, c + (v1 ? 20 : 12));
					ulong duration = v1 ? U64(b, c + 24) : U32(b, c + 16);
					bool unknown = v1 ? duration == ulong.MaxValue : duration == uint.MaxValue;
					if (timescale > 0 && !unknown)
						info.durationMs = (int)Math.Min(int.MaxValue, duration * 1000 / (ulong)timescale);
				}
				else if (type == "trak")
					info.AddTrack(b, c, end);
			}
			return info;
		}

		void AddTrack(byte[] b, int start, int end)
		{
			int id = 0, w = 0, ht = 0;
			string handler = null, name = "";
			foreach (var (type, c, e) in Boxes(b, start, end))
			{
				if (type == "tkhd" && e - c >= 24)
				{
					id = (int)U32(b, c + (b[c] == 1 ? 20 : 12));
					w = (int)(U32(b, e - 8) >> 16);
					ht = (int)(U32(b, e - 4) >> 16);
				}
				else if (type == "mdia")
				{
					foreach (var (t2, c2, e2) in Boxes(b, c, e))
					{
						if (t2 != "hdlr" || e2 - c2 < 12) continue;
						handler = Type(b, c2 + 8);
						name = HandlerName(b, c2 + 24, e2);
					}
				}
			}
			Track track = new Track { id = id, name = name };
			if (handler == "vide" && width == 0) { width = w; height = ht; }
			else if (handler == "soun") audio.Add(track);
			else if (handler == "sbtl" || handler == "text" || handler == "subt") subtitles.Add(track);
		}

		// A C string, or a counted (QuickTime) string when the first byte is its length.
		static string HandlerName(byte[] b, int start, int end)
		{
			if (start >= end) return "";
			if (b[start] < 32 && b[start] > 0 && b[start] < end - start) { end = start + 1 + b[start]; start++; }
			int n = Array.IndexOf(b, (byte)0, start, end - start);
			return Encoding.UTF8.GetString(b, start, (n < 0 ? end : n) - start).Trim();
		}

		// The child boxes in b[start..end): type, content start, content end.
		static IEnumerable<(string, int, int)> Boxes(byte[] b, int start, int end)
		{
			int pos = start;
			while (pos + 8 <= end)
			{
				long size = U32(b, pos);
				int header = 8;
				if (size == 1)
				{
					if (pos + 16 > end) yield break;
					size = (long)U64(b, pos + 8);
					header = 16;
				}
				else if (size == 0)
					size = end - pos;
				if (size < header || size > end - pos) yield break;
				yield return (Type(b, pos + 4), pos + header, pos + (int)size);
				pos += (int)size;
			}
		}

		static bool ReadFull(Stream s, byte[] b, int off, int count)
		{
			while (count > 0)
			{
				int n = s.Read(b, off, count);
				if (n <= 0) return false;
				off += n;
				count -= n;
			}
			return true;
		}

		static string Type(byte[] b, int i) { return Encoding.ASCII.GetString(b, i, 4); }
		static uint U32(byte[] b, int i) { return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]); }
		static ulong U64(byte[] b, int i) { return (ulong)U32(b, i) << 32 | U32(b, i + 4); }
	}
}
