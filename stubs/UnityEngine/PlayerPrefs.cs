// Stand-in for Unity's PlayerPrefs: the host engine is not on this machine; only what the game
// calls. Values live in Folder/playerprefs.json, written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string s_folder = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR") ?? Path.Combine(Path.GetTempPath(), "unity-playerprefs");
		static Dictionary<string, object> s_values;

		/// <summary>The folder of the prefs file (default: env UNITY_PLAYERPREFS_DIR, else a folder
		/// in the temp dir). Setting it reloads the values from the new folder.</summary>
		public static string Folder
		{
			get { return s_folder; }
			set
			{
				s_folder = value;
				s_values = null;
			}
		}

		static string FilePath
		{
			get { return Path.Combine(s_folder, "playerprefs.json"); }
		}

		// Ints are kept as JSON numbers, strings as JSON strings.
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values != null)
					return s_values;
				s_values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
						foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							s_values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
				}
				return s_values;
			}
		}

		static void Write()
		{
			Directory.CreateDirectory(s_folder);
			string temp = FilePath + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(Values));
			File.Move(temp, FilePath, true);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is int ? (int)value : 0;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Write();
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
			Write();
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				Write();
		}
	}
}
