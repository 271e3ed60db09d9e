using UnityEngine;

namespace TordaVia.SolviBex {
	/// <summary>
	/// A request of XApp.xViewGet or xViewPost; status: 0 running, 1 failed, 2 done.
	/// </summary>
	public class XWWW {
		public string url;
		public WWWForm form;
		public int status;
		public int errorTimes;
		public WWW www;
	}
}
