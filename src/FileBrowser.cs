using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

// File browser on Canvas: one copy of the item template per entry: "..", folders, then files.
public class FileBrowser : MonoBehaviour
{
	public GameObject item; // Hidden template with Button and fileClass
	public string carpeta = "/"; // Start folder

	// Videos as in VaRVideoPlayer's playlist, and photos
	protected string[] extensiones = {".mp4", ".mkv", ".3gp", ".mov", ".flv", ".mpg", ".ts", ".vob", ".wmv", ".asf", ".avi", ".jpg"};
	private List<GameObject> items = new List<GameObject>();

	protected virtual void Start ()
	{
		Listar(carpeta);
	}

	public void Listar (string dir)
	{
		foreach (GameObject go in items)
			Destroy(go);
		items.Clear();

		DirectoryInfo padre = new DirectoryInfo(dir).Parent;
		if (padre != null)
			Nuevo("..", padre.FullName);
		foreach (string d in Directory.GetDirectories(dir).OrderBy(s => s, StringComparer.Ordinal))
			Nuevo(Path.GetFileName(d), d);
		foreach (string f in Directory.GetFiles(dir).OrderBy(s => s, StringComparer.Ordinal))
			if (extensiones.Any(e => f.EndsWith(e, StringComparison.OrdinalIgnoreCase)))
				Nuevo(Path.GetFileName(f), f);
	}

	void Nuevo (string nombre, string path)
	{
		GameObject go = Instantiate(item);
		go.transform.SetParent(item.transform.parent, false);
		go.SetActive(true);
		go.GetComponent<fileClass>().label.text = nombre;
		go.GetComponent<fileClass>().path = path;
		items.Add(go);
	}

	public void Click (GameObject go)
	{
		string path = go.GetComponent<fileClass>().path;
		if (Directory.Exists(path))
			Listar(path);
		else
			Abrir(path);
	}

	// A file was picked: a photo opens the viewer, a video the mode selection
	protected virtual void Abrir (string path)
	{
		PlayerPrefs.SetString("BrowserMode", "Browser");
		if (path.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
		{
			PlayerPrefs.SetString("SelectedFile", path);
			Application.LoadLevel("CameraCardboard");
		}
		else
		{
			PlayerPrefs.SetString("SelectedFile", "file://" + path);
			PlayerPrefs.SetString("FileName", Path.GetFileName(path));
			Application.LoadLevel("SelectMode");
		}
	}
}
