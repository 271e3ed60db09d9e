// Stand-in for the Unity engine (not Unity's code): WWW makes real HTTP requests with HttpClient,
// a GET, or a POST of a WWWForm's fields; UI.Text holds a text for the renderer stand-in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW {
		static HttpClient client = new HttpClient();
		Task task;
		public byte[] bytes { get; private set; }
		public string error { get; private set; }

		public WWW(string url) : this(url,null) {}

		public WWW(string url,WWWForm form) {
			bytes = new byte[0];
			task = Task.Run(async () => {
				try {
					HttpResponseMessage r = form == null ? await client.GetAsync(url) : await client.PostAsync(url,new FormUrlEncodedContent(form.fields));
					bytes = await r.Content.ReadAsByteArrayAsync();
					if(!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				} catch(Exception e) {
					error = e.Message;
				}
			});
		}

		public bool isDone { get { return task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public AssetBundle assetBundle { get { return new AssetBundle(); } }

		public static WWW LoadFromCacheOrDownload(string url,int version) { return new WWW(url); }
	}

	public class WWWForm {
		internal List<KeyValuePair<string,string>> fields = new List<KeyValuePair<string,string>>();
		public void AddField(string fieldName,string value) { fields.Add(new KeyValuePair<string,string>(fieldName,value)); }
	}
}

namespace UnityEngine.UI {
	public class Text : MonoBehaviour {
		public string text = "";
	}
}
