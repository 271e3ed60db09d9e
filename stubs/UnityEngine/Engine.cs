// Stand-in for the Unity engine (not Unity's code): values, time, platform, settings, resources
// and the device's location, only the members XViewKit calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x,float y,float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a,Vector3 b) { return new Vector3(a.x + b.x,a.y + b.y,a.z + b.z); }
		public static float Distance(Vector3 a,Vector3 b) {
			return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		}
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r,float g,float b,float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1,1,1,1); } }
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32(byte r,byte g,byte b,byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color32(Color c) {
			return new Color32((byte)(c.r * 255),(byte)(c.g * 255),(byte)(c.b * 255),(byte)(c.a * 255));
		}
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Lerp(float a,float b,float t) { return a + (b - a) * Math.Clamp(t,0f,1f); }
	}

	public static class Time {
		static Stopwatch clock = Stopwatch.StartNew();
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public enum RuntimePlatform { OSXWebPlayer, WindowsWebPlayer, LinuxPlayer }

	public static class Application {
		static string dataPath = Path.Combine(Path.GetTempPath(),"XViewKit");
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>The folder for downloaded files; the host may point it elsewhere.</summary>
		public static string persistentDataPath {
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; }
		}
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>In memory: what Unity keeps across runs lives here for one run.</summary>
	public static class PlayerPrefs {
		static Dictionary<string,string> prefs = new Dictionary<string,string>();
		public static void SetString(string key,string value) { prefs[key] = value; }
		public static string GetString(string key) { return prefs.ContainsKey(key) ? prefs[key] : ""; }
	}

	public class TextAsset : Object {
		public string text;
		public override string ToString() { return text; }
	}

	public class Texture : Object {}

	public class AssetBundle : Object {
		public void Unload(bool unloadAllLoadedObjects) {}
	}

	/// <summary>Loads from the folder `folder`: a .prefab file as a blank GameObject, any other
	/// file as a TextAsset.</summary>
	public static class Resources {
		public static string folder = "Resources";
		public static Object Load(string path) {
			string dir = Path.Combine(folder,Path.GetDirectoryName(path));
			if(!Directory.Exists(dir)) return null;
			foreach(string file in Directory.GetFiles(dir,Path.GetFileName(path) + ".*")) {
				if(file.EndsWith(".prefab")) return new GameObject(Path.GetFileName(path),false);
				return new TextAsset { name = Path.GetFileName(path),text = File.ReadAllText(file) };
			}
			return null;
		}
	}

	/// <summary>The device: a host or a test sets its last location.</summary>
	public class LocationService {
		public LocationInfo lastData;
	}

	public struct LocationInfo {
		public float latitude;
		public float longitude;
	}

	public static class Input {
		public static LocationService location = new LocationService();
	}
}
