using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

// Photo viewer: shows pref SelectedFile on one pair of screens per projection.
public class CameraCardboard : MonoBehaviour
{
	public List<GameObject> pantallasL = new List<GameObject>(); // One screen per projection, left eye
	public List<GameObject> pantallasR = new List<GameObject>(); // One screen per projection, right eye
	public string[] projectionStatus; // Label of each projection
	public GameObject[] borders; // Shown around a curved screen
	public int projection;

	void Start ()
	{
		projection = 0;
		ChangeProjection();
		CargarFoto(PlayerPrefs.GetString("SelectedFile", null));
	}

	void CargarFoto (string path)
	{
		Texture2D textura = new Texture2D(2, 2);
		textura.LoadImage(File.ReadAllBytes(path));
		foreach (GameObject p in pantallasL.Concat(pantallasR))
		{
			p.GetComponent<Renderer>().sharedMaterial.mainTexture = textura;
			// Flat screens take the photo's aspect, as VaRVideoPlayer.Resize does
			if (!p.GetComponent<Pantalla>().pantallaCurva)
				p.transform.localScale = new Vector3(p.transform.localScale.x, p.transform.localScale.x * textura.height / textura.width, p.transform.localScale.z);
		}
	}

	public void NextFile ()
	{
		CambiarFoto(1);
	}

	public void PreviousFile ()
	{
		CambiarFoto(-1);
	}

	// Moves through the folder's photos, wrapping at both ends
	void CambiarFoto (int paso)
	{
		string path = PlayerPrefs.GetString("SelectedFile", null);
		List<string> fotos = Directory.GetFiles(Path.GetDirectoryName(path)).Where(s => s.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
			|| s.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".png", StringComparison.OrdinalIgnoreCase)).ToList();
		if (fotos.Count == 0)
			return;
		int i = (fotos.IndexOf(path) + paso + fotos.Count) % fotos.Count;
		PlayerPrefs.SetString("SelectedFile", fotos[i]);
		CargarFoto(fotos[i]);
	}

	// Shows the pair of the current projection (back to 0 past the last) and hides the rest
	public void ChangeProjection ()
	{
		if (projection >= pantallasL.Count)
			projection = 0;
		for (int i = 0; i < pantallasL.Count; i++)
		{
			pantallasL[i].SetActive(i == projection);
			pantallasR[i].SetActive(i == projection);
		}
		SetBorders(pantallasL[projection].GetComponent<Pantalla>().pantallaCurva);
	}

	public void SetBorders (bool mostrar)
	{
		foreach (GameObject b in borders)
			b.SetActive(mostrar);
	}
}
