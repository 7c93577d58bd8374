using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's side for the tests: a fresh engine, and scene objects made by path.</summary>
public static class Host
{
	public static string Data => Path.Combine(AppContext.BaseDirectory, "data");

	/// <summary>Resets the engine on a new empty data folder and returns it.</summary>
	public static string Reset()
	{
		string dir = Path.Combine(Path.GetTempPath(), "vrtests", Guid.NewGuid().ToString("N"));
		Engine.Reset(dir);
		return dir;
	}

	/// <summary>Registers a scene's builder, loads the scene and runs frames.</summary>
	public static void Open(string scene, Action build, int frames = 1)
	{
		Engine.scenes[scene] = build;
		Engine.Load(scene);
		Engine.Frame(frames);
	}

	/// <summary>Finds or makes the object at "A/B/C" (inactive ones too) and adds the components it lacks.</summary>
	public static GameObject Make(string path, params Type[] components)
	{
		Transform parent = null;
		GameObject go = null;
		foreach (string name in path.Split('/'))
		{
			go = parent != null ? parent.Find(name)?.gameObject : null;
			if (go == null && parent == null && GameObject.Find(name) is GameObject root && root.transform.parent == null) go = root;
			if (go == null)
			{
				go = new GameObject(name);
				if (parent != null) go.transform.SetParent(parent, false);
			}
			parent = go.transform;
		}
		foreach (Type t in components)
			if (!go.GetComponent(t)) go.AddComponent(t);
		return go;
	}

	public static T Make<T>(string path) where T : Component => Make(path, typeof(T)).GetComponent<T>();

	/// <summary>A tap box on a layer, at a screen point, for the scripts that raycast taps.</summary>
	public static GameObject Box(string path, float x, float y, int layer)
	{
		GameObject go = Make(path, typeof(BoxCollider));
		go.layer = layer;
		go.transform.position = new Vector3(x, y, 0);
		go.transform.localScale = new Vector3(50, 50, 1);
		return go;
	}
}
