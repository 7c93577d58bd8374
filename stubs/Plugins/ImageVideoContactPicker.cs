// Stand-in for the gallery picker plugin: the host sets the file the user picks in the phone's gallery.
using System;
using System.IO;
using UnityEngine;

namespace ImageVideoContactPicker
{
	public static class PickerEventListener
	{
		public static event Action<string> onImageSelect;
		public static event Action<string, Texture2D> onImageLoad;
		public static event Action<string> onVideoSelect;
		public static event Action<string> onError;
		public static event Action onCancel;

		internal static void Picked(string path, bool image)
		{
			if (path == null)
			{
				onCancel?.Invoke();
			}
			else if (!File.Exists(path))
			{
				onError?.Invoke("File not found: " + path);
			}
			else if (!image)
			{
				onVideoSelect?.Invoke(path);
			}
			else
			{
				onImageSelect?.Invoke(path);
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(path));
				onImageLoad?.Invoke(path, tex);
			}
		}
	}

	public static class AndroidPicker
	{
		// The file the user picks in the gallery; null means the user cancels.
		public static string picked;

		public static void BrowseVideo() { PickerEventListener.Picked(picked, false); }
		public static void BrowseImage() { PickerEventListener.Picked(picked, true); }
	}
}
