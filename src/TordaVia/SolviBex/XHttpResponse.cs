/*
 * Holds one page document as plain public fields with no logic of its own. Every field starts at
 * its type's default except destroy, which starts true, so a page counts as destroyable unless
 * something sets it false.
 */
using UnityEngine;

namespace TordaVia.SolviBex {
	/// <summary>
	/// A page document: its header fields (see XApp.xHttpResponseParser), its markup and its download state.
	/// </summary>
	public class XHttpResponse {
		public string id;
		public string parentxview;
		public bool req_parent;
		public int depth;
		public int width;
		public int height;
		public string align;
		public string offset;
		public bool destroy = true;
		public bool stop_key_cmd;
		public bool submit_gps;
		public string input_hidden;
		public string destroy_cmds;
		public string hide_cmds;
		public string enterkey_cmds;
		public string esckey_cmds;
		public string top_touch_cmds;
		public string[] xdown;
		public string[] xname;
		public string[] xver;
		public string content;
		public bool isDone;
		/// <summary>
		/// The only field with an engine type, which is why this file imports UnityEngine.
		/// </summary>
		public GameObject maskObject;
		public int donefiles;
		public int downfiles;
		public int autoY;
	}
}
