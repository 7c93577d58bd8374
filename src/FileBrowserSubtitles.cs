using UnityEngine;
using System.IO;

// Subtitle browser: FileBrowser's listing for .srt files, from the selected video's folder.
public class FileBrowserSubtitles : FileBrowser
{
	protected override void Start ()
	{
		extensiones = new string[] {".srt"};
		string video = PlayerPrefs.GetString("SelectedFile", "");
		if (video.StartsWith("file://"))
			video = video.Substring(7);
		Listar(Path.GetDirectoryName(video));
	}

	// fileClass reaches Click through GetComponent<FileBrowser>(), which finds this class too
	protected override void Abrir (string path)
	{
		PlayerPrefs.SetString("SelectedSubtitle", path);
		Application.LoadLevel("SelectMode");
	}
}
