// Stand-in for Unity's Resources and TextAsset: the host engine is not on this machine; only what
// the game calls. Text files under Root (the game's Resources folder, copied next to the program)
// are loaded by their path without the last extension, or by their whole file name.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The Resources folder; default: "Resources" beside the program.</summary>
		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>The text asset at that path, or null when there is none.</summary>
		public static Object Load(string path)
		{
			string file = FindFile(path);
			if (file == null)
				return null;
			TextAsset asset = new TextAsset(File.ReadAllText(file));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
			string folder = Path.GetDirectoryName(full);
			if (!Directory.Exists(folder))
				return null;
			string name = Path.GetFileName(full);
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
				if (Path.GetFileNameWithoutExtension(file) == name)
					return file;
			return File.Exists(full) ? full : null;
		}

		/// <summary>Every object of the type, inactive ones and prefabs included.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.FindObjects(type, false, true, false);
		}
	}

	public class TextAsset : Object
	{
		readonly string m_text;

		internal TextAsset(string text)
		{
			m_text = text;
		}

		public string text
		{
			get { return m_text; }
		}

		public override string ToString()
		{
			return m_text;
		}
	}
}
