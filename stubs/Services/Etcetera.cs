// Prime31 Etcetera stand-in (Android device helpers): the device's album is the picture file of the asked name in Application.persistentDataPath; image files are only read.
using System;
using System.IO;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		// The player picks the picture saved as name in the game's data folder; without one the
		// chooser is cancelled.
		public static void promptForPictureFromAlbum(string name)
		{
			string path = Path.Combine(Application.persistentDataPath, name);
			if (File.Exists(path))
				EtceteraAndroidManager.albumChooserSucceeded(path);
			else
				EtceteraAndroidManager.albumChooserCancelled();
		}

		/// <summary>Width and height read from a PNG file's header; zero when the file is missing or not a PNG.</summary>
		public static Vector2 getImageSizeAtPath(string path)
		{
			byte[] header = ReadHeader(path);
			if (header == null)
				return Vector2.zero;
			return new Vector2(BigEndian(header, 16), BigEndian(header, 20));
		}

		// Resampling needs an image codec, which the stand-in does not have: the file stays as it is.
		public static void scaleImageAtPath(string path, float scale)
		{
		}

		/// <summary>A texture holding the file's bytes, sized from its PNG header; null when the file is missing.</summary>
		public static Texture2D textureFromFileAtPath(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return null;
			Vector2 size = getImageSizeAtPath(path);
			Texture2D texture = new Texture2D(Math.Max(1, (int)size.x), Math.Max(1, (int)size.y));
			texture.LoadImage(File.ReadAllBytes(path));
			return texture;
		}

		static readonly byte[] pngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		static byte[] ReadHeader(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return null;
			byte[] header = new byte[24];
			using (FileStream file = File.OpenRead(path))
			{
				if (file.Read(header, 0, header.Length) < header.Length)
					return null;
			}
			for (int i = 0; i < pngSignature.Length; i++)
				if (header[i] != pngSignature[i])
					return null;
			return header;
		}

		static int BigEndian(byte[] bytes, int at)
		{
			return (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3];
		}
	}

	public static class EtceteraAndroidManager
	{
		public static event Action<string> albumChooserSucceededEvent;
		public static event Action albumChooserCancelledEvent;

		internal static void albumChooserSucceeded(string path)
		{
			if (albumChooserSucceededEvent != null)
				albumChooserSucceededEvent(path);
		}

		internal static void albumChooserCancelled()
		{
			if (albumChooserCancelledEvent != null)
				albumChooserCancelledEvent();
		}
	}
}
