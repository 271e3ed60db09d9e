/*
 * Holds the kit's shared settings and runs its HTTP requests, turning each answer's text into an
 * XHttpResponse. Settings go through xSet and xGet into one static in-memory table, or into
 * PlayerPrefs for keys that begin with @, so every instance and the GPS delegate share them.
 * xViewGet and xViewPost start a WWW and a coroutine, xRequest, that waits for it. On success
 * xRequest sends the parsed page to the given object as HttpResponseHandle, and after either
 * outcome it calls the callback. The other helpers load and place resources and read or write
 * downloaded files under persistentDataPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace TordaVia.SolviBex {
	/// <summary>
	/// Base of the kit's scripts: settings, requests, the page document's header, resources and files.
	/// </summary>
	public class XApp : MonoBehaviour {
		/// <summary>
		/// Set by the first XApp to wake; later instances leave it as it is.
		/// </summary>
		public static XApp xapp;
		public static bool isShowXViewDebug = false;
		public static bool isShowXViewItemDebug = false;
		public static int sys_width;
		public static int sys_height;
		public static xDelegateUpdateGPSLocation delegateUpdateGPSLocationHandle = xUpdateGPSLocation;

		/// <summary>
		/// Shared by all instances for keys without @; it lasts only as long as the process.
		/// </summary>
		private static Dictionary<string, string> values = new Dictionary<string, string>();
		private static System.Random random = new System.Random();

		protected virtual void Awake() {
			if(xapp == null) xapp = this;
			sys_width = Screen.width;
			sys_height = Screen.height;
		}

		public static void xDebug(string msg) {
			Debug.Log(msg);
		}

		/// <summary>
		/// Keys that begin with @ go through PlayerPrefs; the others live in memory.
		/// </summary>
		public static void xSet(string key,string value) {
			if(key.StartsWith("@")) PlayerPrefs.SetString(key,value);
			else values[key] = value;
		}

		public static void xSet(string key,float value) {
			// Stored by string concatenation in the current culture's format, so -0.25f is kept as
			// "-0.25" and xGetFloat reads it back.
			xSet(key,value + "");
		}

		public static string xGet(string key) {
			if(key.StartsWith("@")) return PlayerPrefs.GetString(key);
			// A key never set gives "" rather than null or an exception.
			if(values.ContainsKey(key)) return values[key];
			return "";
		}

		public static float xGetFloat(string key) {
			float f = 0;
			// A failed parse leaves f at 0, so an unset or non-numeric value reads as 0.
			float.TryParse(xGet(key),out f);
			return f;
		}

		private static void xUpdateGPSLocation() {
			xSet("@sys_latitude",Input.location.lastData.latitude);
			xSet("@sys_longitude",Input.location.lastData.longitude);
		}

		/// <summary>
		/// The serial-number check: the serial in @sys_xsnid must be confirmed by the licence service.
		/// </summary>
		public bool IsXSNID() {
			string sn = xGet("@sys_xsnid");
			if(XLicenceService.Confirm(sn)) return true;
			if(isShowXViewDebug) xDebug("IsXSNID: the serial is refused");
			return false;
		}

		/// <summary>
		/// With isFullUrl false the url is url://path on the server of the setting sys_server.
		/// </summary>
		public XWWW xViewGet(string action,string url,GameObject go,Action<XWWW> callback,bool isFullUrl = true) {
			XWWW xwww = new XWWW();
			xwww.url = isFullUrl ? url : xGet("sys_server") + url.Substring(6);
			xwww.www = new WWW(xwww.url);
			StartCoroutine(xRequest(action,xwww,go,callback));
			return xwww;
		}

		public XWWW xViewPost(string action,string url,WWWForm form,GameObject go,Action<XWWW> callback = null) {
			XWWW xwww = new XWWW();
			xwww.url = url;
			xwww.form = form;
			xwww.www = new WWW(url,form);
			StartCoroutine(xRequest(action,xwww,go,callback));
			return xwww;
		}

		IEnumerator xRequest(string action,XWWW xwww,GameObject go,Action<XWWW> callback) {
			yield return xwww.www;
			// On failure no message is sent, so the caller learns of it only through status 1 and
			// the callback; errorTimes is not touched here.
			if(xwww.www.error != null) {
				xwww.status = 1;
				if(isShowXViewDebug) xDebug("xRequest error:" + xwww.url + " " + xwww.www.error);
			} else {
				xwww.status = 2;
				go.SendMessage("HttpResponseHandle",xHttpResponseParser(xwww.www.text,action,true));
			}
			// Runs after both outcomes and last, so code started from it sees the final status.
			if(callback != null) callback(xwww);
		}

		/// <summary>
		/// An optional header of "name: value" lines (XHttpResponse's field names), a blank line, then the markup.
		/// </summary>
		public XHttpResponse xHttpResponseParser(string text,string action,bool isDone) {
			XHttpResponse xhr = new XHttpResponse();
			xhr.id = action;
			xhr.isDone = isDone;
			// CR is dropped first so CRLF text splits into the same lines as LF text.
			string[] lines = text.Replace("\r","").Split('\n');
			int i = 0;
			while(i < lines.Length && lines[i].Trim().Length == 0) i++;
			// The header ends at the first line starting with '<', which is kept as content, or at
			// a blank line, which the i++ before break consumes; markup right after the leading
			// blank lines means no header.
			for(; i < lines.Length && !lines[i].TrimStart().StartsWith("<"); i++) {
				if(lines[i].Trim().Length == 0) { i++; break; }
				int ptr = lines[i].IndexOf(':');
				// A field is matched by exact, case-sensitive name among XHttpResponse's public
				// fields; a line with no colon, or with the colon first, finds no field and is
				// only logged.
				FieldInfo f = ptr > 0 ? typeof(XHttpResponse).GetField(lines[i].Substring(0,ptr).Trim()) : null;
				string value = ptr > 0 ? lines[i].Substring(ptr + 1).Trim() : "";
				// int and bool values go through Parse, so a malformed number or a word other than
				// true or false throws; string[] splits on commas and trims, "a, b" giving
				// ["a","b"]; fields of other types stay unset.
				if(f == null) {
					if(isShowXViewDebug) xDebug("xHttpResponseParser: unknown header:" + lines[i]);
				} else if(f.FieldType == typeof(int)) f.SetValue(xhr,int.Parse(value));
				else if(f.FieldType == typeof(bool)) f.SetValue(xhr,bool.Parse(value));
				else if(f.FieldType == typeof(string[])) f.SetValue(xhr,Array.ConvertAll(value.Split(','),s => s.Trim()));
				else if(f.FieldType == typeof(string)) f.SetValue(xhr,value);
			}
			// Everything from i on, blank lines included, becomes the markup; with i equal to
			// lines.Length the content is "".
			xhr.content = string.Join("\n",lines,i,lines.Length - i);
			return xhr;
		}

		public UnityEngine.Object xLoadObject(string path,string file) {
			return Resources.Load(path + "/" + file);
		}

		public void xInstantiateObject(string root,string res,string name) {
			GameObject parent = GameObject.Find(root);
			// The new object takes the layer of the parent found by name, or 0 when there is none.
			xInstantiateObject(root,res,name,parent != null ? parent.layer : 0);
		}

		public void xInstantiateObject(string root,string res,string name,int layer) {
			GameObject go = (GameObject)Instantiate(Resources.Load(res));
			go.name = name;
			go.layer = layer;
			GameObject parent = GameObject.Find(root);
			if(parent != null) go.transform.parent = parent.transform;
		}

		public int xRandom(int min,int max) {
			// max is exclusive: xRandom(0, 3) gives 0, 1 or 2; min greater than max throws.
			return random.Next(min,max);
		}

		public long xGetTimesFromStartMS() {
			// Truncated, not rounded: 1.2345 s gives 1234.
			return (long)(Time.realtimeSinceStartup * 1000);
		}

		public string xGetFilenameByURL(string url) {
			// With no '/' the whole string is kept, since LastIndexOf gives -1; a query string
			// stays in the name.
			return url.Substring(url.LastIndexOf('/') + 1);
		}

		public bool xIsExistDownloadFile(string name) {
			return File.Exists(Path.Combine(Application.persistentDataPath,name));
		}

		public void xSaveDownloadFile(string name,byte[] data) {
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath,name),data);
		}
	}
}
