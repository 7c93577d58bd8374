// Stand-in for Unity's static services (time, input, application, screen, prefs, physics) and the camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// This is fixed at one sixtieth of a second, whereas Unity measures the real time of the
		/// last frame.
		/// </summary>
		public static float deltaTime => 1f / 60f;
		public static float time { get; internal set; }
	}

	public static class Application
	{
		public static bool isEditor => false;
		public static string persistentDataPath { get; internal set; } = "";
		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(string name) { Engine.pendingScene = name; }

		/// <summary>
		/// This records and prints the URL but opens nothing, whereas Unity hands it to the system
		/// browser.
		/// </summary>
		public static void OpenURL(string url)
		{
			Engine.openedUrls.Add(url);
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit()
		{
			// This only raises a flag and prints, whereas Unity's Quit ends the player.
			Engine.quitRequested = true;
			Console.WriteLine("Quit");
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static bool supportsGyroscope => Engine.supportsGyroscope;
	}

	public enum KeyCode { None = 0, Escape = 27, Mouse0 = 323 }

	public class Compass
	{
		public float magneticHeading => Engine.compassHeading;
	}

	public static class Input
	{
		public static Vector3 mousePosition => Engine.mousePosition;
		public static Vector3 acceleration => Engine.acceleration;
		public static Compass compass { get; } = new Compass();
		public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
		public static bool GetKey(KeyCode key) => Engine.held.Contains(key);
		public static bool GetKeyUp(KeyCode key) => Engine.up.Contains(key);
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>Kept in a file under persistentDataPath, written on each Set and read at first use.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						string v = Uri.UnescapeDataString(p[2]);
						values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(v) : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			// Unity keeps changes in memory until PlayerPrefs.Save or quit. Here the whole file is
			// rewritten on every Set.
			Values[key] = value;
			File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}

		static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static bool HasKey(string key) => Values.ContainsKey(key);
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public class Collider : Component { }

	/// <summary>An axis-aligned box at the transform's position, sized by its scale.</summary>
	public class BoxCollider : Collider { }

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			float best = maxDistance;
			Vector3 dir = direction.normalized;
			foreach (GameObject go in Engine.objects.Where(g => g.activeInHierarchy && ((1 << g.layer) & layerMask) != 0))
				foreach (BoxCollider box in go.components.OfType<BoxCollider>())
				{
					// Boxes ignore rotation. Because near starts at 0, a ray that starts inside a
					// box hits it at distance 0, whereas Unity skips colliders that a ray starts
					// inside.
					Vector3 c = go.transform.position, half = go.transform.localScale * 0.5f;
					float near = 0, far = best;
					bool hit = Slab(origin.x, dir.x, c.x - half.x, c.x + half.x, ref near, ref far)
						&& Slab(origin.y, dir.y, c.y - half.y, c.y + half.y, ref near, ref far)
						&& Slab(origin.z, dir.z, c.z - half.z, c.z + half.z, ref near, ref far);
					if (hit && near <= best)
					{
						best = near;
						hitInfo = new RaycastHit { collider = box };
					}
				}
			return hitInfo.collider != null;
		}

		static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
		{
			if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public int cullingMask = -1;

		/// <summary>One screen pixel is one world unit: the ray starts at the camera offset by the point, along its forward.</summary>
		public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position + new Vector3(position.x, position.y, 0), transform.forward);
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying never turns false again here. In Unity it drops when the clip ends or Stop is
		/// called.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Application.loadedLevelName, buildIndex = Engine.scenes.IndexOf(Application.loadedLevelName) };
		public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = Engine.scenes.GetAt(sceneBuildIndex).Key; }
	}
}

namespace UnityEngine.VR
{
	public static class VRSettings
	{
		public static bool enabled { get; set; }
	}
}
