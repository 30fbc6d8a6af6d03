// Stand-in for the Unity engine: Debug (to stdout), Application, Screen, PlayerPrefs (a JSON file), Resources (text
// assets from files, blank placeholder art), TextAsset and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	// One line each, prefixed by the level.
	public static class Debug
	{
		static void Write(string level, object message)
		{
			Console.WriteLine(level + ": " + (message ?? "Null").ToString().Replace("\r", "").Replace("\n", " | "));
		}

		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
	}

	/// <summary>
	/// The members are numbered from 0 in the order listed, so their int values differ from
	/// Unity's, where this enum has gaps between these members.
	/// </summary>
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
	}

	public static class Application
	{
		/// <summary>
		/// isEditor is fixed at false and platform is settable here, Android unless set; in Unity
		/// isEditor is true in the editor and platform is read-only, reporting where the player
		/// runs.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		// URLs passed to OpenURL, in order.
		public static readonly List<string> openedURLs = new List<string>();
		/// <summary>
		/// Unity hands the URL to the system to open; here it is only appended to openedURLs.
		/// </summary>
		public static void OpenURL(string url) { openedURLs.Add(url); }

		static string dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			// Unity's persistentDataPath has no setter; here it can be redirected.
			set { dataPath = value; }
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed portrait size unless set; Unity's Screen.width and height are read-only and
		/// report the real screen or window.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	// Kept in the JSON file at filePath, written on every change; Reload re-reads it (a restart).
	public static class PlayerPrefs
	{
		public static string filePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		// Values are stored as "i:5", "f:0.5" or "s:text".
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values { get { if (values == null) Reload(); return values; } }

		public static void Reload()
		{
			values = File.Exists(filePath)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath))
				: new Dictionary<string, string>();
		}

		public static void Save() { File.WriteAllText(filePath, JsonSerializer.Serialize(Values)); }

		static string Get(string key, char type)
		{
			return Values.TryGetValue(key, out var v) && v[0] == type ? v.Substring(2) : null;
		}

		static void Set(string key, char type, string value)
		{
			Values[key] = type + ":" + value;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			var v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this("") { }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(byte[] data) { this.data = data; }

		public byte[] bytes { get { return data; } }
		public string text { get { return new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd(); } }
	}

	// Text assets come from the files under root (any extension); every other asset is a blank placeholder named
	// after its path.
	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			if (loaded.TryGetValue((type, path), out var asset) && asset != null)
				return asset;
			if (type == typeof(TextAsset))
			{
				var dir = Path.Combine(root, Path.GetDirectoryName(path));
				var file = Directory.Exists(dir) ? Array.Find(Directory.GetFiles(dir), f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
				if (file == null)
					return null;
				asset = new TextAsset(File.ReadAllBytes(file));
			}
			else if (type == typeof(Sprite))
				asset = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Texture2D))
				asset = new Texture2D(4, 4);
			else
				asset = (Object)Activator.CreateInstance(type, true);
			asset.name = path;
			return loaded[(type, path)] = asset;
		}

		public static void UnloadAsset(Object asset)
		{
			foreach (var pair in new List<KeyValuePair<(Type, string), Object>>(loaded))
				if (ReferenceEquals(pair.Value, asset))
					loaded.Remove(pair.Key);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	// AddComponent adds the required components first (a RectTransform replaces the Transform).
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
	}
}
