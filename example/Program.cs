using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part for the app's first scene, Cookies: opens it with the launcher URI given as the
/// argument, taps the box named on each line of standard input, and prints where it ends.
/// </summary>
public static class Program
{
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "vrvideoplayer");

	public static void Main(string[] args)
	{
		Engine.Reset(DataPath);
		AndroidLauncher.uri = args.Length > 0 ? args[0] : null;
		Engine.scenes["Cookies"] = BuildCookies;
		Engine.Load("Cookies");
		Engine.Frame();
		if (Application.loadedLevelName == "Cookies" && GameObject.Find("panelCookies"))
			Console.WriteLine("Consent panel shown: Continue, MoreInfo");
		string line;
		while (Application.loadedLevelName == "Cookies" && (line = Console.ReadLine()) != null)
		{
			GameObject box = GameObject.Find(line.Trim());
			if (box) Engine.Tap(box.transform.position);
			else Console.WriteLine("No box named " + line.Trim());
		}
		Engine.Frame();
		Console.WriteLine("Scene: " + Application.loadedLevelName);
		Console.WriteLine("SelectedFile: " + PlayerPrefs.GetString("SelectedFile"));
	}

	/// <summary>The Cookies scene's objects: camera, consent panel, loading, and the two boxes on the UI layer.</summary>
	public static void BuildCookies()
	{
		var camera = new GameObject("Camera");
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 0, -10);
		var panel = new GameObject("panelCookies");
		Box("Continue", panel, -100);
		Box("MoreInfo", panel, 100);
		var host = new GameObject("Cookies");
		host.SetActive(false);
		Cookies cookies = host.AddComponent<Cookies>();
		cookies.panelCookies = panel;
		cookies.loading = new GameObject("loading");
		cookies.layer = 1 << 5;
		host.SetActive(true);
	}

	static void Box(string name, GameObject panel, float y)
	{
		var box = new GameObject(name) { layer = 5 };
		box.AddComponent<BoxCollider>();
		box.transform.SetParent(panel.transform, false);
		box.transform.localPosition = new Vector3(0, y, 0);
		box.transform.localScale = new Vector3(300, 80, 1);
	}
}
