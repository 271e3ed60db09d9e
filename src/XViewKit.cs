/*
 * Loads and manages markup-defined UI views. It accepts a URL or markup string, fetches or reads
 * its content, and splits multi-frame text into per-view responses. Each response's item list is
 * parsed, handed to the overridable ShowXView, and registered by view id in static dictionaries
 * that the lookup, destroy and command methods share. Responses that list downloads are fetched
 * one file at a time by a coroutine chain before parsing. A JSON command dispatcher (ProcessCmd)
 * lets markup and links drive view actions; most visual work goes to empty virtual hooks that a
 * subclass overrides.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System;
using TordaVia.SolviBex;

public class XViewKit:XApp {
	/// <summary>
	/// Static layer number, kept as given.
	/// </summary>
	public static int XViewLayer = 20;
	public static bool isShowCmdDebug = false;
	public GameObject gameLogic;
	private Vector3 cameraPosNew;
    private Vector3 cameraAngleNew;
    private float cameraSpeed;
	private GameObject cameraMove;
	/// <summary>
	/// Saved UI camera culling mask. It starts at -1, which sets every bit and so means all layers,
	/// until AddUICameraCull stores the camera's current mask here.
	/// </summary>
	public static int cameraCullMask = -1;
	public Camera uiCamera;
	public static bool isWebViewInnerMode;
	/// <summary>
	/// Id prefixes that ParseContent puts on item ids (for example "label." + id). FindXViewObject
	/// rebuilds keys from them, so the strings here and the prefixes in ParseContent must stay the
	/// same.
	/// </summary>
	public static string ITEM_LABEL = "label";
	public static string ITEM_IMG = "img";
	public static string ITEM_INPUT = "input";
	public static string ITEM_SCROLLVIEW = "scrollview";

	/// <summary>
	/// Registered responses keyed by view id. ParseXhr adds entries, ClearXView and ClearAll remove
	/// them, and the depth and key lookups scan them.
	/// </summary>
	public static Dictionary<string, XHttpResponse> xhrs = new Dictionary<string, XHttpResponse>();
    /// <summary>
    /// Per-view maps from object name to GameObject, keyed by view id. GetXViewRoot expects each
    /// view's root under "panel." + id.
    /// </summary>
    public static Dictionary<string,Dictionary<string, GameObject>> xviews = new Dictionary<string, Dictionary<string, GameObject>>(); 
    /// <summary>
    /// Last parsed item list for each view id. ParseXhr overwrites it every time that view is
    /// parsed.
    /// </summary>
    public static Dictionary<string, List<XViewItem>> xxis = new Dictionary<string, List<XViewItem>>(); 

	/// <summary>
	/// Set to Time.realtimeSinceStartup each time StartXViewURLx begins a load.
	/// </summary>
	public float timess = 0;

	/// <summary>
	/// Overridable hooks. In this class each one does nothing; GetText returns "" and ShowView
	/// returns true. ShowXView receives every parsed view, and SetRemoveTween is called with true
	/// from StartDestroyXView and false from HideViewEx.
	/// </summary>
	public virtual void ShowXView(XHttpResponse xhr,List<XViewItem> xis,bool isCache) {}
	public virtual void SetText (string a,string b,string c) {}
	public virtual String GetText (string xv,string id) { return ""; }
	public virtual void SetLink (string a,string b,string c) {}
	public virtual void SetRotate (string a,string b,int c) {}
	public virtual void SetAlpha (string a,string b,int c) {}
	public virtual void SetTagPos (string pageId,string tagId,int x,int y) {}
	public virtual void SetVisible (string pageId,string tagId,bool visible) {}
	public virtual void SetViewVisible (string pageId,bool visible) {}
	public virtual void SetDivVisible (string pageId,string divId,bool visible) {}
	public virtual void SetImgWidth (string a,string b,int c,bool d) {}
	public virtual void SetImgHeight (string a,string b,int c,bool d) {}
	public virtual void SetImgSrc (string a,string b,string c) {}
	public virtual void PlayViewAnimation (string a,string b) {}
	public virtual void MoveViewAnimation (string a,string b) {}
	public virtual void ProcessCmdExtend(string cmd,Hashtable param) {}
	public virtual void ShowLoading(string url) {}
	public virtual void SaveViewPos(string a,string b) {}
	public virtual void SetClipBoard(string a) {}
	public virtual void HideLoading() {}
	public virtual void SetPivotLeft(string pageId,string tagId) {}
	public virtual void SetTweenScale(string pageId,string tagId,string scale,float time) {}
	public virtual void SetTagTweenAlpha(string pageId,string tagId,float time) {}
	public virtual void SetRemoveTween(XHttpResponse xhr,bool isDestroy) {}
	public virtual void SetPlaySound(string xview,string soundpath) {}
	public virtual bool ShowView(string xview,bool canRefresh) { return true; }
	public virtual void ClearScrollView(string xview,string id) {}
	public virtual void SpringScrollView(string xview,string id,float dx,float dy,float speed) {}
	public virtual void HideView(string id) {}
	public virtual void ShowHint(string msg) {}
	public virtual void StartDestroyMask(GameObject mask) {}
	public virtual void SetScrollViewOffset(string pageId,string svId,int dx,int dy) {}
	public virtual void MoveView(string pageId,int dx,int dy) {}
	public virtual void SetDepth(string xview,string id) {}

	/// <summary>
	/// Convenience overload with no parent view id and caching off.
	/// </summary>
	public void StartXViewURLx(string url,bool isLoading) { StartXViewURLx("",url,isLoading,false); }

	/// <summary>
	/// Routes a URL by scheme, comparing the lowercased text but taking substrings from the
	/// original so the case of the rest of the URL is kept. Nothing happens when IsXSNID fails, or
	/// when the URL is null or has five or fewer characters. Unknown schemes are ignored.
	/// </summary>
	public void StartXViewURLx(string xview,string url,bool isLoading,bool isCache) {
		if(!IsXSNID()) return;
		timess = Time.realtimeSinceStartup;
		if(isShowXViewDebug) xDebug ("StartXViewURL:"+url);
		if(url != null && url.Length > 5) {
			if(url.ToLower().StartsWith("file://")) {
				OpenAssetFile("+XView.Script",url.Substring(7), isCache);
			} else if(url.ToLower().StartsWith("xdown://")) {
				// Only shows the loading indicator; this branch starts no request.
				if(isLoading) ShowLoading(url);
			} else if(url.ToLower().StartsWith("submit://")) {
				if(isLoading) ShowLoading(url);
				SubmitForm(xview,url);
			} else if(url.ToLower().StartsWith("cmd://")) {
                string cmds = url.Substring(6).Replace('`','"');
              	cmds = cmds.Replace('~','"');
				if(cmds != null && cmds.Length > 1) ProcessCmds(cmds);
			} else if(url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://")) {
				if(isLoading) ShowLoading(url);
                // Results come back to XViewGetCallBack, which retries one failed request.
                xViewGet("http",url,gameObject,new Action<XWWW>(XViewGetCallBack));
			} else if(url.ToLower().StartsWith("url://")) {
				if(isLoading) ShowLoading(url);
                // The same GET as the http branch, but with an extra false argument passed to
                // xViewGet.
                xViewGet("http",url,gameObject,new Action<XWWW> (XViewGetCallBack),false);
			} else if(url.ToLower().StartsWith("browser://")) {
				if(isWebViewInnerMode) 
					OpenBrowser(url.Substring(10));
				else
					Application.OpenURL(url.Substring(10));
                HideLoading();
			} else if(url.ToLower().StartsWith("openbrowser://")) {
				Application.OpenURL(url.Substring(14));
                HideLoading();
			}
		}
	}
	
	public static Action<string> ActionOpenBrowser;
	public static void OpenBrowser(string a) {
		ActionOpenBrowser (a);
	}

    /// <summary>
    /// Retries at most once when a GET ends with status 1 or 3. The first failure raises errorTimes
    /// from 0 to 1 and copies it onto the new request. If that request fails too, errorTimes &lt; 1
    /// is false and the chain stops.
    /// </summary>
    public void XViewGetCallBack(XWWW xwww) {
		if(xwww.status == 3 || xwww.status == 1) {
			if(xwww.errorTimes < 1) {
				xwww.errorTimes++;
                XWWW www = xViewGet("http",xwww.url,gameObject,new Action<XWWW>(XViewGetCallBack));
				www.errorTimes = xwww.errorTimes;
			}
		}
	}

    /// <summary>
    /// Same single-retry rule as XViewGetCallBack, but it re-posts the original form to the same
    /// URL.
    /// </summary>
    public void XViewPostCallBack(XWWW xwww) {
        if(xwww.status == 3 || xwww.status == 1) {
            if(xwww.errorTimes < 1) {
                xwww.errorTimes++;
                XWWW www = xViewPost("http",xwww.url,xwww.form,gameObject,new Action<XWWW>(XViewPostCallBack));
                www.errorTimes = xwww.errorTimes;
            }
		}
	}
	/// <summary>
	/// Finds every registered view whose parentxview is parentname, skipping a view that names
	/// itself as its own parent. The ids are collected first and the views are destroyed
	/// afterwards, because destroying can remove entries from xhrs while it is being enumerated.
	/// isSuper picks SuperDestroyXView or StartDestroyXView for each child.
	/// </summary>
	public void DestroyChildenViews(string parentname,bool isSuper) {
		string childens = "";
		foreach(string key in xhrs.Keys) {
			if(xhrs[key].parentxview == parentname && xhrs[key].parentxview != xhrs[key].id) childens += xhrs[key].id+"|";
		}
		
		if(childens != null) {
			// The ids are joined with a trailing '|', so "a|b|" splits into ["a","b",""], and the
			// loop stops before the last, empty element.
			string[] cx = childens.Split('|');
			for(int i=0; i<cx.Length-1; i++) {
				if(isSuper) SuperDestroyXView(cx[i]); else StartDestroyXView(cx[i]);
			}
		}
	}
	/// <summary>
	/// Tears a view down at once: it zeroes the "xview.&lt;id&gt;" key, removes its mask and
	/// touch-blocker objects, destroys the root and unregisters the view. A registered view whose
	/// destroy flag is false is left untouched (setDestroy sets that flag).
	/// </summary>
	public void SuperDestroyXView(string id) {
		GameObject root = GetXViewRoot(id);
		XHttpResponse xhr = GetXhr(id);

		if(xhr != null && !xhr.destroy) return;

		xSet("xview." + id,0f);

		if(xhr != null) {
			// An unregistered id still gets its mask removed if a scene object named "<id>.[Mask]"
			// exists.
			if(xhr.maskObject != null) StartDestroyMask (xhr.maskObject);
		} else {
			GameObject objMask = GameObject.Find(id + ".[Mask]");
			if(objMask != null) {
				StartDestroyMask (objMask);
			}
		}
		// Touch objects, the root and the registry entries are handled only when both the response
		// and the root exist.
		if(xhr == null || root == null) return;
		if(xhr.top_touch_cmds != null) {
			GameObject objTouch = GameObject.Find(id+".[Touch]");
			if(objTouch != null) Destroy (objTouch);
		}
		Destroy(root);
		ClearXView(id);
	}

    public void DestroyXView(string id)
    {
        StartDestroyXView(id);
    }

	/// <summary>
	/// Soft destroy: it runs the view's destroy_cmds, hands the view to the SetRemoveTween hook
	/// with isDestroy true, then soft-destroys the child views. Children are destroyed even when
	/// the id itself is not registered.
	/// </summary>
	public void StartDestroyXView(string id) {
		XHttpResponse xhr = GetXhr(id);
		if(xhr != null) {
			if(xhr.destroy_cmds != null) ProcessCmds(xhr.destroy_cmds);
			SetRemoveTween(xhr,true);
			DestroyChildenViews(id,false);
		} else DestroyChildenViews(id,false);
	}

	public static XHttpResponse GetXhr(string id) {
        if (xhrs.ContainsKey(id))
        {
            return xhrs[id];
        }
        else return null;
	}


	public static Dictionary<string, GameObject> GetXViewDict(string id) {
        if (xviews.ContainsKey(id))
        {
            return xviews[id];
        }
        else return null;
	}

	/// <summary>
	/// Counts registered ids that contain ".[Mask]".
	/// </summary>
	public static int GetMaskCount() {
		int c = 0;
		foreach(string id in xhrs.Keys) {
			if(id.Contains(".[Mask]")) c++;
		}
		return c;
	}

	/// <summary>
	/// Returns the registered view with the greatest depth, keeping the first one found when depths
	/// tie. It returns null if the greatest depth is below 0 or nothing is registered.
	/// </summary>
	public static XHttpResponse GetTopXhr(bool isHasEnterCmds,bool isHasEscCmds) {
		int maxdepth = -999;
		string key = "";
		foreach(string id in xhrs.Keys) {
			if(xhrs[id].depth > maxdepth) {
				maxdepth = xhrs[id].depth;
				key = id;
			} 
		}
		if(maxdepth >= 0) {
			return xhrs[key];
		}
		return null;
	}
	
	/// <summary>
	/// Picks the deepest view that has enter-key commands. If any view deeper than that one has
	/// stop_key_cmd set, it returns null instead. For example, with view A at depth 2 with enter
	/// commands and view B at depth 5 with stop_key_cmd, the result is null. A depth below 0 also
	/// returns null.
	/// </summary>
	public static XHttpResponse GetTopXhrWithEnterKey() {
		int maxdepth = -999;
		string key = "";
		foreach(string id in xhrs.Keys) {
			if(xhrs[id].depth > maxdepth && xhrs[id].enterkey_cmds != null) {
				maxdepth = xhrs[id].depth;
				key = id;
			} 
		}
		foreach(string id in xhrs.Keys) {
			if(xhrs[id].depth > maxdepth && xhrs[id].stop_key_cmd) {
				maxdepth = -999;
				break;
			}
		}

		if(maxdepth >= 0) {
			return xhrs[key];
		}
		return null;
	}
	
	/// <summary>
	/// Same rule as GetTopXhrWithEnterKey, but for esc-key commands.
	/// </summary>
	public static XHttpResponse GetTopXhrWithEscKey() {
		int maxdepth = -999;
		string key = "";
		foreach(string id in xhrs.Keys) {
			if(xhrs[id].depth > maxdepth && xhrs[id].esckey_cmds != null) {
				maxdepth = xhrs[id].depth;
				key = id;
			} 
		}
		foreach(string id in xhrs.Keys) {
			if(xhrs[id].depth > maxdepth && xhrs[id].stop_key_cmd) {
				maxdepth = -999;
				break;
			}
		}
		
		if(maxdepth >= 0) {
			return xhrs[key];
		}
		return null;
	}

	/// <summary>
	/// Returns null when the view is unknown or its dictionary has no "panel." + id entry.
	/// </summary>
	public static GameObject GetXViewRoot(string id) {
        if (xviews.ContainsKey(id)) {
            if (xviews[id].ContainsKey("panel." + id))
            {
                return xviews[id]["panel." + id];
            } else return null;
        } else {
			return null;
		}
	}

    /// <summary>
    /// Logs each object name in the view's dictionary, but only when debug output is on.
    /// </summary>
    public static void PrintXViewDict(string id) {
        Dictionary<string, GameObject> go = GetXViewDict (id);
        foreach (string go_name in go.Keys) {
            if(isShowXViewDebug) xDebug ("PrintXViewDict:" + go_name);
        }
    }

    /// <summary>
    /// Zeroes "xview.&lt;id&gt;" for every view with objects, then empties both the object and
    /// response registries. It destroys no GameObjects.
    /// </summary>
    public static void ClearAll() {
        foreach (string xvid in xviews.Keys)
        {
			if(isShowXViewDebug) xDebug ("ClearAll -> xview." + xvid);
			xSet("xview." + xvid,0f);
        }
        xviews.Clear();
        xhrs.Clear();
    }

    /// <summary>
    /// Unregisters a view from xviews and xhrs. Nothing is removed unless the view has an object
    /// dictionary.
    /// </summary>
    public static void ClearXView(string id) {
        Dictionary<string, GameObject> go = GetXViewDict(id);
        if(go != null) {
            ArrayList ra = new ArrayList();
            foreach (string go_name in go.Keys) {
				if(!go.ContainsKey(go_name)) {
                    ra.Add(go_name);
				}
			}
            foreach (string key in ra) {
                if (go.ContainsKey(key)) go.Remove(key);
            }
            xviews.Remove(id);
            xhrs.Remove(id);
        }
    }

	private WWW curDownWWW;

	/// <summary>
	/// Progress of the download in flight, or -1 before any download has started.
	/// </summary>
	public float GetCurDownProgress() {
		if(curDownWWW != null) return curDownWWW.progress;
		return -1f;
	}

	/// <summary>
	/// Shared across instances. HttpResponseHandle sets it and DownloadAssets clears it once every
	/// file has been handled.
	/// </summary>
	private static bool isDownloading = false;

	public static bool IsDownloading() {
		return isDownloading;
	}

	
	/// <summary>
	/// Resets the status keys that DownloadAssets updates, so the error flag starts at "0" for each
	/// batch.
	/// </summary>
	public void InitDownloadInfo() {
		xSet("sys_xdown_error","0");
		xSet("sys_xdown_curid","0");
		xSet("sys_xdown_curname","0");
		xSet("sys_xdown_cururl","");
	}

    /// <summary>
    /// Coroutine that handles file number index of the response, then starts itself for the next
    /// one, so files download strictly one after another. Each branch raises donefiles, so errors
    /// and skips still move the chain on. When donefiles reaches the file count the response is
    /// parsed. With three files, the indexes run 0, 1, 2 and ParseXhr runs after the third.
    /// </summary>
    public IEnumerator DownloadAssets(XHttpResponse xhr,int index) {
		bool isDownload = false;
		// The shown position is 1-based, so the first file reports "1".
		xSet("sys_xdown_curid",(xhr.donefiles+1) + "");
		xSet("sys_xdown_curname",xhr.xname[index]);
		xSet("sys_xdown_cururl",xhr.xdown[index]);

	    if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer) {
			if(isShowXViewDebug) xDebug("xDownloadFileWebPlayerStart:" + xhr.xdown[index] +"("+xhr.xver[index]+")...");
			// Web players use the cache keyed by the version string parsed as an int; a
			// non-numeric version makes int.Parse throw.
			WWW www1 = WWW.LoadFromCacheOrDownload(xhr.xdown[index], int.Parse(xhr.xver[index]));
			curDownWWW = www1;
            yield return www1;
			if(string.IsNullOrEmpty(www1.error)) {
				// On success it records the version and URL under "@<name>_ver" and "@<name>_url",
				// then unloads the bundle but keeps its loaded objects (Unload(false)).
				xSet ("@" + xhr.xname[index] + "_ver",xhr.xver[index]);
				xSet ("@" + xhr.xname[index] + "_url",xhr.xdown[index]);
				www1.assetBundle.Unload (false);
				xhr.donefiles++;
			} else {
				// A failed file sets the shared error flag but still counts as done. The flag
				// stays "1" for the rest of the batch.
				xSet("sys_xdown_error","1");
				xhr.donefiles++;
			}
		} else {
			string xfilename = xGetFilenameByURL(xhr.xdown[index]);
			bool isPlainName = IsPlainFileName(xfilename);
			if(!isPlainName) {
				isDownload = false;
			} else if(xIsExistDownloadFile(xfilename)) {
				string ver = xGet ("@" + xfilename + "_ver");
				if(ver != xhr.xver[index]) isDownload = true;
			} else isDownload = true;
			if(isDownload) {
				if(isShowXViewDebug) xDebug ("xDownloadFileStart:" + xhr.xdown[index] +"...");
				WWW www = new WWW (xhr.xdown[index]);
				curDownWWW = www;
				yield return www;
				if(string.IsNullOrEmpty(www.error)) {
					xhr.donefiles++;
					xSaveDownloadFile(xfilename,www.bytes);
					xSet ("@" + xfilename + "_ver",xhr.xver[index]);
					if(isShowXViewDebug) xDebug ("xDownloadFileDone:" + xhr.xdown[index]);
				} else {
					xSet("sys_xdown_error","1");
					xhr.donefiles++;
				}			
			} else if(!isPlainName) {
				xSet("sys_xdown_error","1");
				xhr.donefiles++;
				if(isShowXViewDebug) xDebug ("xDownloadFileBadName:" + xhr.xdown[index]);
			} else {
				xhr.donefiles++;
				if(isShowXViewDebug) xDebug ("xDownloadFileHas:" + xhr.xdown[index]);
			}
		}
		xhr.downfiles ++;
		if(xhr.donefiles >= xhr.xdown.Length) {
			isDownloading = false;
			ParseXhr (xhr,false);
		} else {
			// The next index equals donefiles, because every earlier file has been counted by now.
			xapp.StartCoroutine(DownloadAssets(xhr,xhr.donefiles));
		}
	}

	/// <summary>
	/// Accepts a bare file name only. It rejects empty, "." and "..", anything with '/' or '\\',
	/// and any character the platform forbids in file names. For example "a/b.png" is false and
	/// "b.png" is true.
	/// </summary>
	private static bool IsPlainFileName(string name) {
		if(string.IsNullOrEmpty(name) || name == "." || name == "..") return false;
		if(name.IndexOf('/') >= 0 || name.IndexOf('\\') >= 0) return false;
		return name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
	}

    /// <summary>
    /// Acts only on completed responses. A response with a download list is parsed after its files
    /// have been processed; any other response is parsed right away.
    /// </summary>
    public void HttpResponseHandle(XHttpResponse xhr) {
        if(xhr.isDone) {
            HideLoading();
            if(isShowXViewDebug) xDebug("HttpResponseHandle:"+xhr.content);
            if(xhr.xdown != null) {
                if (isShowXViewDebug)
                    xDebug("StartDownloadFiles...(" + xhr.xdown.Length + " files)");
                InitDownloadInfo();
                xSet("sys_xdown_all",xhr.xdown.Length+"");
                isDownloading = true;
                xapp.StartCoroutine(DownloadAssets(xhr, 0));
            } else ParseXhr(xhr,false);
        }
    }

	/// <summary>
	/// Loads a text asset and parses its text, with the asset name as the action.
	/// </summary>
	public void OpenAssetFile(string path,string assetfile,bool isCache) {
		if(isShowXViewDebug) xDebug(">> OpenAssetFile:" + path + "/" + assetfile);
		UnityEngine.Object xviewTxt = xLoadObject(path,assetfile);
		if(xviewTxt != null) {
			String content = xviewTxt.ToString();
			Parse(content,assetfile,isCache);
		} else {
			if(isShowXViewDebug) xDebug("Can't find file:" + assetfile);
		}
	}

	public void StartXViewHTM(string htm) {
		Parse (htm,"",false);
	}

	/// <summary>
	/// One document may hold several views separated by "&lt;xframe/&gt;"; each part becomes its
	/// own response. A part marked req_parent is dropped when its parent view is not registered.
	/// </summary>
	public void Parse(string htm,string action,bool isCache) {
		string[] parts = Regex.Split(htm, "<xframe/>", RegexOptions.Singleline);
		for(int i=0; i<parts.Length; i++) {
			if(isShowXViewDebug) xDebug(">> Parse:" + parts[i]);
			XHttpResponse xhr = xHttpResponseParser(parts[i],action,true);
			if(xhr.parentxview != null && xhr.req_parent) {
				XHttpResponse pxhr = GetXhr(xhr.parentxview);
				if(pxhr == null) {
					continue;
				}
			}
			ParseXhr(xhr,isCache);
		}
	}

	/// <summary>
	/// Parses the items, stores them in xxis, and then calls ShowXView. A new response is added to
	/// xhrs only after ShowXView returns, so during that call GetXhr(id) returns null for a new
	/// view. When the id is already registered, the existing response object stays in xhrs.
	/// </summary>
	public void ParseXhr(XHttpResponse xhr,bool isCache) {
		if(isShowXViewDebug) xDebug ("ParseXhr:" + xhr.id);
		List<XViewItem> xis = ParseContent(xhr.content);
        xxis[xhr.id] = xis;
		ShowXView(xhr,xis,isCache);
		if(!xhrs.ContainsKey(xhr.id)) {
			xhrs.Add(xhr.id,xhr);
		}
	}

    /// <summary>
    /// Builds an id from three xRandom(100, 1000) values and the milliseconds from
    /// xGetTimesFromStartMS, joined with dots. ParseContent uses it for items that have no id.
    /// </summary>
    public string CreateID() {
        return xRandom(100, 1000) + "." + xRandom(100, 1000) + "." + xRandom(100, 1000) + "." + xGetTimesFromStartMS();
    }

    /// <summary>
    /// Splits markup on "/&gt;", so every tag is self-closing. A closing tag is written as a bare
    /// name such as "&lt;div/&gt;", while an opening tag carries attributes. Every segment,
    /// including text that matches no tag and the empty piece after the last "/&gt;", becomes an
    /// item whose sort is its segment index. Attributes are parsed from what is left after the tag
    /// name and one following character have been removed.
    /// </summary>
    public List<XViewItem> ParseContent(string content) {
        List<XViewItem> xis = new List<XViewItem>();
        string[] items = Regex.Split(content, "/>", RegexOptions.Singleline);
		// Records the open div so that labels, images, inputs and scroll views can note which div
		// holds them. It is a single value, so divs don't nest: "<div/>" clears it.
		string curDivId = null;

        for (int i = 0; i < items.Length; i++) {
            items[i] = items[i].TrimStart();
            XViewItem xi = new XViewItem();
            xi.visible = true;
            xi.sort = i;
            if (items[i].Length > 0)
            {
                // An exact "<a" is the closing link tag. The StartsWith check below handles
                // opening tags with attributes, such as href.
                if (items[i].Equals("<a"))
                {
                    xi.type = XViewItemType.aEnd;
                }
                else
                if (items[i].StartsWith("<a"))
                {
                    items[i] = items[i].Substring(3);
                    xi.type = XViewItemType.aStart;
                    xi.url = xGetXviewItemString(items[i], "href");
				}
				else
				if (items[i].StartsWith("<br"))
				{
					items[i] = items[i].Substring(4);
					xi.type = XViewItemType.br;
					xi.height = (int)xGetXviewItemFloat(items[i], "height");
				}
				else
				if (items[i].Equals("<p"))
				{
					xi.type = XViewItemType.pEnd;
				}
				else
				if (items[i].StartsWith("<p"))
				{
					items[i] = items[i].Substring(3);
					xi.type = XViewItemType.pStart;
					xi.x = (int)xGetXviewItemFloat(items[i], "x");
					xi.y = (int)xGetXviewItemFloat(items[i], "y");
				}
				else
				if (items[i].Equals("<div"))
				{
					xi.type = XViewItemType.divEnd;
					curDivId = null;
				}
				else
				if (items[i].StartsWith("<div"))
				{
					items[i] = items[i].Substring(5);
					xi.type = XViewItemType.divStart;
					xi.id = xGetXviewItemString(items[i], "id");
					curDivId = xi.id;
					xi.x = (int)xGetXviewItemFloat(items[i], "x");
					xi.y = (int)xGetXviewItemFloat(items[i], "y");
					if(!xIsHasKeyInXview(items[i],"visible")) xi.visible = true;
					else xi.visible = xGetXviewItemBool(items[i], "visible");
				}
				else
                if (items[i].StartsWith("<font"))
                {
                    items[i] = items[i].Substring(6);
                    xi.type = XViewItemType.font;
                    if (xIsHasKeyInXview(items[i], "color")) { xi.isHasFontColor = true; xi.fontColor = xGetXviewItemString(items[i], "color"); }
                    if (xIsHasKeyInXview(items[i], "size")) { xi.isHasFontSize = true; xi.fontSize = (int)xGetXviewItemFloat(items[i], "size"); }
                    if (xIsHasKeyInXview(items[i], "shadow")) { xi.isHasFontShadow = true; xi.fontShadow = xGetXviewItemBool(items[i], "shadow"); }
                    if (xIsHasKeyInXview(items[i], "outline")) { xi.isHasFontOutline = true; xi.fontOutline = xGetXviewItemBool(items[i], "outline"); }
                    if (xIsHasKeyInXview(items[i], "face")) { xi.isHasFontFace = true; xi.fontFace = xGetXviewItemString(items[i], "face"); }
                    if (xIsHasKeyInXview(items[i], "effect")) { xi.isHasEffectColor = true; xi.effectColor = xGetXviewItemString(items[i], "effect"); }
                    if (xIsHasKeyInXview(items[i], "gradient")) { xi.gradient = xGetXviewItemString(items[i], "gradient"); }
                    if (xIsHasKeyInXview(items[i], "offset"))
                    {
                        xi.isHasOffset = true;
                        // The offset has to be three comma-separated numbers such as "0,2,0",
                        // because all three parts are parsed.
                        string[] sa = xGetXviewItemString(items[i], "offset").Split(',');
                        if(sa.Length > 0)
                        {
                            float[] fa = new float[3];
                            fa[0] = float.Parse(sa[0]);
                            fa[1] = float.Parse(sa[1]);
                            fa[2] = float.Parse(sa[2]);
                            xi.offset = new Vector3(fa[0],fa[1],fa[2]);
                        }
                    }
                }
                else
                if (items[i].StartsWith("<label"))
                {
                    items[i] = items[i].Substring(7);
					xi.div = curDivId;
                    xi.type = XViewItemType.label;
                    xi.id = xGetXviewItemString(items[i], "id");
                    // Ids get a type prefix. An empty id gets a generated one, such as
                    // "label.<CreateID>", so FindXViewObject can find items by type plus id.
                    if (xi.id.Equals("")) xi.id = "label." + CreateID(); else xi.id = "label." + xi.id;
                    xi.text = xGetXviewItemString(items[i], "text");
					xi.align = xGetXviewItemString(items[i],"align");
					xi.tween = xGetXviewItemString(items[i],"tween");
                    xi.x = (int)xGetXviewItemFloat(items[i], "x");
                    xi.y = (int)xGetXviewItemFloat(items[i], "y");
                    xi.width = (int)xGetXviewItemFloat(items[i], "width");
					xi.height = (int)xGetXviewItemFloat(items[i], "height");
                    xi.depth = (int)xGetXviewItemFloat(items[i], "depth");
					xi.alt = xGetXviewItemString(items[i], "alt");
					xi.bg = xGetXviewItemString(items[i], "bg");
					
					// Unless the markup says otherwise, labels are visible and have collider,
					// wait, autoy, shrink and clamp all off.
					if(!xIsHasKeyInXview(items[i],"visible")) xi.visible = true;
					else xi.visible = xGetXviewItemBool(items[i], "visible");
					
					if(!xIsHasKeyInXview(items[i],"collider")) xi.collider = false;
					else xi.collider = xGetXviewItemBool(items[i], "collider");
					
					if(!xIsHasKeyInXview(items[i],"wait")) xi.wait = false;
					else xi.wait = xGetXviewItemBool(items[i], "wait"); 

					if(!xIsHasKeyInXview(items[i],"autoy")) xi.autoy = false;
					else xi.autoy = xGetXviewItemBool(items[i], "autoy"); 

					if(!xIsHasKeyInXview(items[i],"shrink")) xi.shrink = false;
					else xi.shrink = xGetXviewItemBool(items[i], "shrink"); 

					if(!xIsHasKeyInXview(items[i],"clamp")) xi.clamp = false;
					else xi.clamp = xGetXviewItemBool(items[i], "clamp"); 
                }
                else
                if (items[i].StartsWith("<img"))
                {
                    items[i] = items[i].Substring(5);
					xi.div = curDivId;
                    xi.type = XViewItemType.img;
                    xi.id = xGetXviewItemString(items[i], "id");
                    if (xi.id.Equals("")) xi.id = "img." + CreateID(); else xi.id = "img." + xi.id;
                    xi.text = xGetXviewItemString(items[i], "text");
					xi.align = xGetXviewItemString(items[i],"align");
					xi.tween = xGetXviewItemString(items[i],"tween");
                    xi.src = xGetXviewItemString(items[i], "src");
                    xi.x = (int)xGetXviewItemFloat(items[i], "x");
                    xi.y = (int)xGetXviewItemFloat(items[i], "y");
                    xi.width = (int)xGetXviewItemFloat(items[i], "width");
                    xi.height = (int)xGetXviewItemFloat(items[i], "height");
                    xi.depth = (int)xGetXviewItemFloat(items[i], "depth");
                    xi.fps = (int)xGetXviewItemFloat(items[i], "fps");
					xi.alt = xGetXviewItemString(items[i], "alt");

					// Images use the same defaults as labels and also read src and fps.
					if(!xIsHasKeyInXview(items[i],"visible")) xi.visible = true;
					else xi.visible = xGetXviewItemBool(items[i], "visible");
					
					if(!xIsHasKeyInXview(items[i],"collider")) xi.collider = false;
					else xi.collider = xGetXviewItemBool(items[i], "collider"); 
					
					if(!xIsHasKeyInXview(items[i],"wait")) xi.wait = false;
					else xi.wait = xGetXviewItemBool(items[i], "wait"); 

					if(!xIsHasKeyInXview(items[i],"autoy")) xi.autoy = false;
					else xi.autoy = xGetXviewItemBool(items[i], "autoy"); 

					if(!xIsHasKeyInXview(items[i],"shrink")) xi.shrink = false;
					else xi.shrink = xGetXviewItemBool(items[i], "shrink"); 

					if(!xIsHasKeyInXview(items[i],"clamp")) xi.clamp = false;
					else xi.clamp = xGetXviewItemBool(items[i], "clamp"); 
                }
                else
                if (items[i].StartsWith("<input"))
                {
                    items[i] = items[i].Substring(7);
					xi.div = curDivId;
                    xi.type = XViewItemType.input;
                    xi.id = xGetXviewItemString(items[i], "id");
                    // The "input." prefix is what SubmitForm looks for when it collects form
                    // fields.
                    if (xi.id.Equals("")) xi.id = "input." + CreateID(); else xi.id = "input." + xi.id;
                    xi.text = xGetXviewItemString(items[i], "text");
                    xi.src = xGetXviewItemString(items[i], "src");
                    xi.x = (int)xGetXviewItemFloat(items[i], "x");
                    xi.y = (int)xGetXviewItemFloat(items[i], "y");
                    xi.width = (int)xGetXviewItemFloat(items[i], "width");
					xi.height = (int)xGetXviewItemFloat(items[i], "height");
                    xi.depth = (int)xGetXviewItemFloat(items[i], "depth");
					
					if(!xIsHasKeyInXview(items[i],"visible")) xi.visible = true;
					else xi.visible = xGetXviewItemBool(items[i], "visible");
					
					// texttype defaults to "text", and clear and autoy default to false.
					if(!xIsHasKeyInXview(items[i],"texttype")) xi.textType = "text";
					else xi.textType = xGetXviewItemString(items[i], "texttype");

					if(!xIsHasKeyInXview(items[i],"clear")) xi.clear = false;
					else xi.clear = xGetXviewItemBool(items[i], "clear");
					
					if(!xIsHasKeyInXview(items[i],"autoy")) xi.autoy = false;
					else xi.autoy = xGetXviewItemBool(items[i], "autoy");
                }
                else
                if (items[i].Equals("<scrollview"))
                {
                    xi.type = XViewItemType.scrollviewEnd;
                }
                else
                if (items[i].StartsWith("<scrollview"))
                {
                    items[i] = items[i].Substring(12);
					xi.div = curDivId;
                    xi.type = XViewItemType.scrollviewStart;
                    xi.id = xGetXviewItemString(items[i], "id");
                    if (xi.id.Equals("")) xi.id = "scrollview." + CreateID(); else xi.id = "scrollview." + xi.id;
					// The scroll view's background is read from the "bg" attribute but kept in
					// src.
					xi.src = xGetXviewItemString(items[i], "bg");
                    xi.x = (int)xGetXviewItemFloat(items[i], "x");
                    xi.y = (int)xGetXviewItemFloat(items[i], "y");
                    xi.width = (int)xGetXviewItemFloat(items[i], "width");
                    xi.height = (int)xGetXviewItemFloat(items[i], "height");
					xi.draggable = xGetXviewItemString(items[i], "draggable");

					// dragspring, drag, visible and clip default to true; bottom and autoy default
					// to false.
					if(!xIsHasKeyInXview(items[i],"dragspring")) xi.dragspring = true;
					else xi.dragspring = xGetXviewItemBool(items[i], "dragspring");

					if(!xIsHasKeyInXview(items[i],"drag")) xi.drag = true;
					else xi.drag = xGetXviewItemBool(items[i], "drag");

					if(!xIsHasKeyInXview(items[i],"visible")) xi.visible = true;
					else xi.visible = xGetXviewItemBool(items[i], "visible");
					
					if(!xIsHasKeyInXview(items[i],"clip")) xi.clip = true;
					else xi.clip = xGetXviewItemBool(items[i], "clip");

					if(!xIsHasKeyInXview(items[i],"bottom")) xi.bottom = false;
					else xi.bottom = xGetXviewItemBool(items[i], "bottom");

					if(!xIsHasKeyInXview(items[i],"autoy")) xi.autoy = false;
					else xi.autoy = xGetXviewItemBool(items[i], "autoy");
                }
            }
            xis.Add(xi);
        }
        return xis;
    }

    /// <summary>
    /// Places a view's root against the screen edges in local space with the origin at the screen
    /// center. It then applies the optional offset, whose y is negated by xGetXviewVector3. For
    /// example, "left" with sys_width 1280 and xvWidth 400 sets x to -640 + 200 = -440. An unknown
    /// align value leaves the position as it is and applies only the offset.
    /// </summary>
    public void SetXViewAlign(GameObject go, XHttpResponse xhr, int xvWidth, int xvHeight)
    {
        if (xhr.align == null) return;
        // The align value is lowercased in place, so matching ignores case.
        xhr.align = xhr.align.ToLower();
        Vector3 pos = go.transform.localPosition;
        if (xhr.align.Equals("left"))
        {
            pos.x = -sys_width / 2 + xvWidth / 2f;
            go.transform.localPosition = pos;
        }
        else
            if (xhr.align.Equals("left-bottom"))
            {
                pos.x = -sys_width / 2 + xvWidth / 2f;
                pos.y = -sys_height / 2 + xvHeight / 2f;
                go.transform.localPosition = pos;
            }
            else
                if (xhr.align.Equals("right-bottom"))
                {
                    pos.x = sys_width / 2 - xvWidth / 2f;
                    pos.y = -sys_height / 2 + xvHeight / 2f;
                    go.transform.localPosition = pos;
                }
                else
                    if (xhr.align.Equals("top"))
                    {
                        pos.y = sys_height / 2 - xvHeight / 2f;
                        go.transform.localPosition = pos;
                    }
                    else
                        if (xhr.align.Equals("left-top"))
                        {
                            pos.x = -sys_width / 2 + xvWidth / 2f;
                            pos.y = sys_height / 2 - xvHeight / 2f;
                            go.transform.localPosition = pos;
                        }
                        else
                            if (xhr.align.Equals("right-top"))
                            {
                                pos.x = sys_width / 2 - xvWidth / 2f;
                                pos.y = sys_height / 2 - xvHeight / 2f;
                                go.transform.localPosition = pos;
                            }
                            else
                                if (xhr.align.Equals("right"))
                                {
                                    pos.x = sys_width / 2 - xvWidth / 2f;
                                    go.transform.localPosition = pos;
                                }
                                else
                                    if (xhr.align.Equals("bottom"))
                                    {
                                        pos.y = -sys_height / 2 + xvHeight / 2f;
                                        go.transform.localPosition = pos;
                                    }
        if(xhr.offset != null) go.transform.localPosition += xGetXviewVector3(xhr.offset);
    }

	/// <summary>
	/// Reports whether the text contains "key=" anywhere in the item text.
	/// </summary>
	public bool xIsHasKeyInXview(string itm,string key) {
		if(itm.Contains(key + "=")) return true;
		return false;
	}
	
	/// <summary>
	/// Reads a backtick-quoted value. For "id=`ok` x=5" and key "id" it returns "ok". A missing
	/// key, a missing backtick or an empty `` value gives "".
	/// </summary>
	public static string xGetXviewItemString(string itm,string key) {
		int ptr = itm.IndexOf(key + "=");
		if(ptr >= 0) {
			itm = itm.Substring(ptr+1);
			int ptr1 = itm.IndexOf('`');
			if(ptr1 >= 0) {
				itm = itm.Substring(ptr1+1);
				int ptr2 = itm.IndexOf('`');
				if(ptr2 > 0) {
					return itm.Substring(0,ptr2);
				} else if(isShowXViewDebug) xDebug ("XView Parse Error:" + itm);
			} else {
				if(isShowXViewDebug) xDebug ("XView Parse Error:" + itm);
			}
		}
		return "";
	}

    /// <summary>
    /// Reads an unquoted number that ends at the next space or at the end of the text. For "x=12
    /// y=4" and key "y" it returns 4. A missing key gives 0, and non-numeric text makes float.Parse
    /// throw.
    /// </summary>
    public static float xGetXviewItemFloat(string itm, string key)
    {
		if(isShowXViewItemDebug) xDebug("xGetXviewItemFloat(key=" + key + "):" + itm);
        // The key has to be at the start or after whitespace, so key "y" doesn't match inside
        // "autoy=".
        Match m = Regex.Match(itm, "(?<!\\S)" + Regex.Escape(key) + "=");
        int ptr = m.Success ? m.Index : -1;
        if (ptr >= 0)
        {
            itm = itm.Substring(ptr + 1 + key.Length);
            int ptr1 = itm.IndexOf(' ');
            if (ptr1 > 0)
            {
				if(isShowXViewItemDebug) xDebug("xGetXviewItemFloat(key=" + key + "):" + itm + "(" + itm.Substring(0, ptr1) + ")");
                return float.Parse(itm.Substring(0, ptr1));
            }
			else if(itm.Length > 0) return float.Parse(itm);
            else { if (isShowXViewDebug) xDebug("XView Parse Error:" + itm); }
        }
        return 0;
    }

	/// <summary>
	/// Reads an unquoted "true" or "false" (bool.Parse ignores case) up to the next space. A
	/// missing key gives false, and any other word makes bool.Parse throw.
	/// </summary>
	public static bool xGetXviewItemBool(string itm, string key)
	{
		int ptr = itm.IndexOf(key + "=");
		if (ptr >= 0)
		{
			itm = itm.Substring(ptr + 1 + key.Length);
			int ptr1 = itm.IndexOf(' ');
			if (ptr1 > 0)
			{
				return bool.Parse(itm.Substring(0, ptr1));
			}
			else if(itm.Length > 0) return bool.Parse(itm);
			else { if (isShowXViewDebug) xDebug("XView Parse Error:" + itm); }
		}
		return false;
	}

    /// <summary>
    /// Turns "RRGGBB" into three bytes; for example "FF8000" gives 255, 128, 0. Input shorter than
    /// 6 characters gives all zeros, and characters after the sixth are ignored.
    /// </summary>
    public static Byte[] xGetColorByHex(string color) {
        if(color.Length < 6) { 
			if(isShowXViewDebug) xDebug("xGetColorByHex Error: Format Error(" + color + ")!");
			return new byte[3]; 
		}
		Byte[] colors = new Byte[3];
		colors[0] = (Byte)System.Convert.ToInt32(color.Substring(0,2),16);
		colors[1] = (Byte)System.Convert.ToInt32(color.Substring(2,2),16);
		colors[2] = (Byte)System.Convert.ToInt32(color.Substring(4,2),16);
		return colors;
	}
	
	/// <summary>
	/// Turns "RRGGBBAA" into a Color32. Input shorter than 8 characters gives opaque white.
	/// </summary>
	public static Color32 xGetColorRGBAByHex(string color) {
		if(color.Length < 8) { 
			if(isShowXViewDebug) xDebug("xGetColorByHex Error: Format Error(" + color + ")!");
			return Color.white; 
		}
		Byte[] colors = new Byte[4];
		colors[0] = (Byte)System.Convert.ToInt32(color.Substring(0,2),16);
		colors[1] = (Byte)System.Convert.ToInt32(color.Substring(2,2),16);
		colors[2] = (Byte)System.Convert.ToInt32(color.Substring(4,2),16);
		colors[3] = (Byte)System.Convert.ToInt32(color.Substring(6,2),16);
		return new Color32(colors[0],colors[1],colors[2],colors[3]);
	}

	/// <summary>
	/// Turns "RRGGBBAA" into four bytes. Input shorter than 8 characters gives four zeros.
	/// </summary>
	public static Byte[] xGetEffectColorByHex(string color) {
        if(color.Length < 8) { 
			if(isShowXViewDebug) xDebug("xGetColorByHex Error: Format Error(" + color + ")!");
			return new byte[4]; 
		}
		Byte[] colors = new Byte[4];
		colors[0] = (Byte)System.Convert.ToInt32(color.Substring(0,2),16);
		colors[1] = (Byte)System.Convert.ToInt32(color.Substring(2,2),16);
		colors[2] = (Byte)System.Convert.ToInt32(color.Substring(4,2),16);
		colors[3] = (Byte)System.Convert.ToInt32(color.Substring(6,2),16);
		return colors;
	}

	/// <summary>
	/// Parses "x,y,z" and negates y, so "10,20,0" becomes (10,-20,0). A positive markup y therefore
	/// moves down, as with dy in SetWindowPos.
	/// </summary>
	public static Vector3 xGetXviewVector3(string v) {
		string[] sv = v.Split(',');
		return new Vector3 { x = float.Parse(sv[0]), y = -float.Parse(sv[1]), z = float.Parse(sv[2]) };
	} 

    /// <summary>
    /// Tries the exact object name first, then the img, label, input and scrollview prefixes in
    /// that order, and returns the first match.
    /// </summary>
    public static GameObject FindXViewObject(string xview,string id) {
        GameObject go = FindXViewObject2(xview, id);
        if (go == null) go = FindXViewObject (xview, ITEM_IMG,id);
        if(go == null) go = FindXViewObject (xview,ITEM_LABEL,id);
        if(go == null) go = FindXViewObject (xview,ITEM_INPUT,id);
		if(go == null) go = FindXViewObject (xview,ITEM_SCROLLVIEW,id);
        return go;
    }

    public static GameObject FindXViewObject2(string xview, string id)
    {
        if (xviews.ContainsKey(xview))
        {
            if (xviews[xview].ContainsKey(id))
            {
                return xviews[xview][id];
            } else return null;
        }
        else return null;
    }

    public static GameObject FindXViewObject(string xview, string type,string id)
    {
        if (xviews.ContainsKey(xview))
        {
            if (xviews[xview].ContainsKey(type + "." + id))
            {
                return xviews[xview][type + "." + id];
            } else return null;
        }
        else return null;
    }

    /// <summary>
    /// Places the view so its top-left corner sits dx right and dy down from the screen's top-left.
    /// For example, with a 400x300 view on a 1280x720 screen, dx 100 and dy 50 give x =
    /// (400-1280)/2 + 100 = -340 and y = -(300-720)/2 - 50 = 160.
    /// </summary>
    public void SetWindowPos(string id,int dx,int dy) {
        GameObject go = GetXViewRoot(id);
        if(go != null) {
            XHttpResponse xhr = GetXhr(id);
            go.transform.localPosition = new Vector3((xhr.width - sys_width) / 2 + dx, -(xhr.height - sys_height) / 2 - dy, 0);
        }
    }

    /// <summary>
    /// Posts every "input." object's text as a field named by its bare id. It adds "input-hidden"
    /// and the stored GPS coordinates when the response asks for them. Nothing is sent if the view
    /// or its root is missing.
    /// </summary>
    public void SubmitForm(string xvcName,string url) {
        GameObject root = GetXViewRoot(xvcName);
        XHttpResponse xhr = GetXhr(xvcName);
        if(root == null || xhr == null) {
            if(isShowXViewDebug)  xDebug("SubmitForm Not found: " + xvcName);
            return;
        }
        WWWForm form = new WWWForm();
        Dictionary<string,GameObject> go = GetXViewDict(xvcName);
        foreach(string key in go.Keys) {
            if(key.StartsWith("input.")) {
                string id = key.Substring(6);
                string text = GetText(xvcName,id);
                form.AddField(id,text); 
            }
        }
        if(xhr.input_hidden != null) form.AddField("input-hidden",xhr.input_hidden); 
        if(xhr.submit_gps) {
            form.AddField("sys_latitude",xGetFloat("@sys_latitude")+"");
            form.AddField("sys_longitude",xGetFloat("@sys_longitude")+"");
        }
		
		if(url.StartsWith("submit://")) url = url.Substring(9);
        xViewPost(xvcName,url,form,gameObject,new Action<XWWW>(XViewPostCallBack));
	}

	/// <summary>
	/// Only stores the target. UpdateCamera does the movement, and only while cameraSpeed is above
	/// 0.
	/// </summary>
	public void MoveCamera(string camera,Vector3 pos,Vector3 angle,float speed) {
        cameraMove = GameObject.Find(camera);
		cameraPosNew = pos;
		cameraAngleNew = angle;
		cameraSpeed = speed;
	}
	
	/// <summary>
	/// Each call moves position and Euler angles a fraction cameraSpeed of the remaining distance;
	/// for example 0.1 covers 10% per call. Movement stops by setting the speed to 0 once both
	/// distances are below cameraSpeed.
	/// </summary>
	public void UpdateCamera() {
		if(cameraSpeed > 0) {
			int r0 = 0;
            Vector3 pos = cameraMove.transform.localPosition;
			if(Mathf.Abs(Vector3.Distance(pos,cameraPosNew)) >= cameraSpeed) {
				pos.x = Mathf.Lerp(pos.x, cameraPosNew.x, cameraSpeed);
				pos.y = Mathf.Lerp(pos.y, cameraPosNew.y, cameraSpeed);
				pos.z = Mathf.Lerp(pos.z, cameraPosNew.z, cameraSpeed);
                cameraMove.transform.localPosition = pos;
			} else r0++;
            Vector3 angle = cameraMove.transform.localEulerAngles;
			if(Mathf.Abs(Vector3.Distance(angle,cameraAngleNew)) >= cameraSpeed) {
                angle.x = Mathf.Lerp(angle.x, cameraAngleNew.x, cameraSpeed);
                angle.y = Mathf.Lerp(angle.y, cameraAngleNew.y, cameraSpeed);
                angle.z = Mathf.Lerp(angle.z, cameraAngleNew.z, cameraSpeed);
                cameraMove.transform.localEulerAngles = angle;
			} else r0++;
			if(r0 >= 2)	cameraSpeed = 0;
		}
	}

	public void UpdateTimerCmds(XHttpResponse xhr) {
    }

    /// <summary>
    /// Expects a JSON object whose "cmds" array holds objects with a "cmd" name, for example
    /// {"cmds":[{"cmd":"hideView","xview":"main"}]}. The commands run in array order.
    /// </summary>
    public void ProcessCmds(String cms) {
        Hashtable var = (Hashtable)(XJson.jsonDecode(cms));
        ArrayList cmdx = (ArrayList)var["cmds"];
        ProcessCmds(cmdx);
    }

    public void ProcessCmds(ArrayList cmdx) {
        foreach (Hashtable cmd in cmdx)
        {
            ProcessCmd(cmd["cmd"].ToString(),cmd);
        }
    }

	/// <summary>
	/// Builds a "key=value," debug string of the parameters.
	/// </summary>
	public string GetHastableKeys(Hashtable param) {
		string ks = "";
		foreach(string key in param.Keys) {
			ks += key+"="+param[key]+",";
		}
		return ks;
	}

	/// <summary>
	/// Hides instead of destroying: it zeroes "xview.&lt;id&gt;", calls SetRemoveTween with
	/// isDestroy false and runs the view's hide_cmds.
	/// </summary>
	public void HideViewEx(string cw_id) {
		xSet("xview."+cw_id,0f);
		XHttpResponse xhr = GetXhr(cw_id);
        if (xhr != null) {
			SetRemoveTween(xhr,false);
            if(xhr.hide_cmds != null)
                ProcessCmds(xhr.hide_cmds);
        }
	}

	/// <summary>
	/// The delay is in milliseconds, so 500 waits 0.5 s. It goes through the two-argument overload,
	/// so a delayed load never uses the cache.
	/// </summary>
	IEnumerator StartXViewURLxDelay(string rd_url,bool rd_loading,float delay) {
		yield return new WaitForSeconds(delay/1000f);
		StartXViewURLx(rd_url,rd_loading);
	}

	/// <summary>
	/// Dispatches one command by name, reading its arguments from param as strings and parsing
	/// numbers and bools from them. Names not listed here go to ProcessCmdExtend.
	/// </summary>
	public void ProcessCmd(string cmd,Hashtable param) {
		if(isShowCmdDebug) xDebug("ProcessCmd:" + cmd + "__" + GetHastableKeys(param));
		if(cmd == "destroyView") {
			if(param["xview"] == null) return;
            string cw_id = param["xview"].ToString();
			StartDestroyXView(cw_id);
			// The "xview.<id>" key is zeroed after the destroy has started, whether or not the
			// view was registered.
			xSet("xview."+cw_id,0f);		
		} else if(cmd == "hideView") {
			if(param["xview"] == null) return;
			string cw_id = param["xview"].ToString();
			HideView (cw_id);
		} else if(cmd == "showView") {
			if(param["xview"] == null) return;
			string cw_id = param["xview"].ToString();
			bool refresh = true;
			// A missing refresh flag means true.
			if(param["refresh"] != null) refresh = bool.Parse(param["refresh"].ToString());
			ShowView(cw_id,refresh);
		} else if(cmd == "superDestroyView") {
			if(param["xview"] == null) return;
			string cw_id = param["xview"].ToString();
			// Children are super-destroyed even when the parent keeps itself because its destroy
			// flag is false.
			SuperDestroyXView(cw_id);
			DestroyChildenViews(cw_id,true);
			xSet("xview."+cw_id,0f);
		} else if(cmd == "loadView") {
			string rd_url = param["url"].ToString();
			bool rd_loading = false;
			if(param["loading"] != null) rd_loading = bool.Parse(param["loading"].ToString());
			bool rd_cache = false;
			if(param["cache"] != null) rd_cache = bool.Parse(param["cache"].ToString());
			// When a delay is given it wins over cache, which is then ignored.
			if(param["delay"] != null) {
				float rd_delay = float.Parse(param["delay"].ToString());
                StartCoroutine(StartXViewURLxDelay(rd_url,rd_loading,rd_delay));
			} else {
				if(rd_cache) StartXViewURLx("",rd_url,rd_loading,rd_cache);
				else StartXViewURLx(rd_url,rd_loading);
			}
		} else if(cmd == "playViewAnimation") {
			string ks_id = param["id"].ToString();
			string ks_ani = param["ani"].ToString();
			PlayViewAnimation(ks_id,ks_ani);
		} else if(cmd == "moveView") {
			string ks_id = param["id"].ToString();
			string ks_ani = param["ani"].ToString();
			MoveViewAnimation(ks_id,ks_ani);
		} else if(cmd == "setText") {
            string cw_st_page = param["xview"].ToString();
			string cw_st_id = param["id"].ToString();
            string cw_st_text = param["text"].ToString();
            SetText(cw_st_page, cw_st_id, cw_st_text);
		} else if(cmd == "setRotate") {
			string cw_st_page = param["xview"].ToString();
			string cw_st_id = param["id"].ToString();
			int rotate = int.Parse(param["degree"].ToString());
			SetRotate(cw_st_page,cw_st_id,rotate);
		} else if(cmd == "setAlpha") {
			string cw_st_page = param["xview"].ToString();
			string cw_st_id = param["id"].ToString();
			int alpha = int.Parse(param["alpha"].ToString());
			SetAlpha(cw_st_page,cw_st_id,alpha);
		} else if(cmd == "setPivotLeft") {
			// This command and setTagPos take the view from "id" and the element from "tagid", not
			// from "xview" and "id".
			string page_id = param["id"].ToString();
			string tag_id = param["tagid"].ToString();
			SetPivotLeft(page_id,tag_id);
		} else if(cmd == "setTagPos") {
			string page_id = param["id"].ToString();
			string tag_id = param["tagid"].ToString();
			int x = int.Parse(param["x"].ToString());
			int y = int.Parse(param["y"].ToString());
			SetTagPos(page_id,tag_id,x,y);
		} else if(cmd == "setClipBoard") { 
			string text = param["text"].ToString();
			SetClipBoard(text);
		} else if(cmd == "setVisible") {
			string page_id = param["xview"].ToString();
			string tag_id = null;
			if(param["id"] != null) tag_id = param["id"].ToString();
			bool visible = bool.Parse(param["visible"].ToString());
			// With no "id" the visibility applies to the whole view.
			if(tag_id != null) SetVisible(page_id,tag_id,visible); else SetViewVisible(page_id,visible);
		} else if(cmd == "setDivVisible") {
			string page_id = param["xview"].ToString();
			string div_id = null;
			if(param["id"] != null) div_id = param["id"].ToString();
			bool visible = bool.Parse(param["visible"].ToString());
			SetDivVisible(page_id,div_id,visible);
		} else if(cmd == "moveViewPos") {
			string page_id = param["xview"].ToString();
			int dx = int.Parse(param["x"].ToString());
			int dy = int.Parse(param["y"].ToString());
			MoveView(page_id,dx,dy);
		} else if(cmd == "setUrl") {
            string cw_st_page = param["xview"].ToString();
            string cw_st_id = param["id"].ToString();
            string cw_st_url = param["url"].ToString();
            SetLink(cw_st_page, cw_st_id, cw_st_url);
		} else if(cmd == "setImgWidth") {
            string cw_st_page = param["xview"].ToString();
            string cw_st_id = param["id"].ToString();
			int cw_st_w = int.Parse(param["width"].ToString());
			bool center = true;
			// Centering stays on unless center is given as false.
			if(param["center"] != null) { if(!bool.Parse(param["center"].ToString())) center = false; }
            SetImgWidth(cw_st_page, cw_st_id,cw_st_w,center);
		} else if(cmd == "setImgSrc") {
            string cw_st_page = param["xview"].ToString();
            string cw_st_id = param["id"].ToString();
            string cw_st_src = param["src"].ToString();
			SetImgSrc(cw_st_page,cw_st_id,cw_st_src);
        } else if(cmd == "setWindowPos") {
            string cw_st_page = param["xview"].ToString();
			int cw_st_w = int.Parse(param["x"].ToString());
			int cw_st_h = int.Parse(param["y"].ToString());
			SetWindowPos(cw_st_page,cw_st_w,cw_st_h);
		} else if(cmd == "xSet") {
			if(param["key"] != null && param["value"] != null) {
				string key = param["key"].ToString();
				string value = param["value"].ToString();
				xSet(key,value);
			} else {
				xDebug("xSet key or value is NULL: " + GetHastableKeys(param));
			}
		} else if(cmd == "setTweenScale") {
			string page = param["xview"].ToString();
			string id = param["id"].ToString();
            string sca = param["scale"].ToString();
			float time = float.Parse(param["time"].ToString());
			SetTweenScale(page,id,sca,time);
	
		} else if(cmd == "setScrollViewOffset") {
			string page = param["xview"].ToString();
			string id = param["id"].ToString();
			int x = int.Parse(param["x"].ToString());
			int y = int.Parse(param["y"].ToString());
			SetScrollViewOffset(page,id,x,y);
	    } else if(cmd == "setTagTweenAlpha") {
			string page = param["id"].ToString();
			string tagid = param["tagid"].ToString();
			float time = float.Parse(param["time"].ToString());
			SetTagTweenAlpha(page,tagid,time);
		} else if(cmd == "setAutoY") {
			string id = param["id"].ToString();
			float y = float.Parse(param["y"].ToString());
			XHttpResponse xhr = GetXhr(id);
			if(xhr != null) xhr.autoY = (int)y;
		} else if(cmd == "destroyObject") {
			string id = param["id"].ToString();
			float delay = 0;
			if(param["delay"] != null) {
				delay = float.Parse (param["delay"].ToString ());
			}
			if(id != null) {
                GameObject go = GameObject.Find(id);
				if(go != null) {
					// This delay is in seconds, which is what Destroy takes, unlike loadView's
					// milliseconds.
					if(delay > 0) Destroy (go,delay);
					else Destroy (go);
				}
			}
		} else if(cmd == "instObject") {
			string root = param["root"].ToString();
			string res = param["res"].ToString();
			string name = param["name"].ToString();
			// An explicit layer picks the overload that places the new object on that layer.
			if(param["layer"] != null) {
				int layer = int.Parse(param["layer"].ToString());
				xInstantiateObject(root,res,name,layer);
			} else {
				if(root != null) {
                    xInstantiateObject(root, res, name);
				}
			}
		} else if(cmd == "submit") {
			string cw_st_page = param["xview"].ToString();
			string cw_st_url = param["url"].ToString();
			SubmitForm(cw_st_page,cw_st_url);
		} else if(cmd == "setDestroy") {
			string page = param["xview"].ToString();
			// A view set to false here is skipped by SuperDestroyXView.
			bool destroy = bool.Parse(param["destroy"].ToString());
			XHttpResponse xhr = GetXhr(page);
			if(xhr != null) xhr.destroy = destroy;
		} else if(cmd == "startStage") {
			int stageId = int.Parse(param["stage"].ToString());
			Hashtable param1 = new Hashtable();
			param1.Add("cmd","startStage");
			param1.Add("stage",stageId);
		} else if(cmd == "setObjectLocalPos") {
		} else if(cmd == "setObjectLocalAngel") {
		} else if(cmd == "moveCamera") {
			string camera = param["camera"].ToString();
			// pos and angle are "x,y,z" strings, and speed is the per-call Lerp fraction used by
			// UpdateCamera.
			string[] ps = param["pos"].ToString().Split(',');
			float x0 = float.Parse(ps[0]);
			float y0 = float.Parse(ps[1]);
			float z0 = float.Parse(ps[2]);
			string[] as0 = param["angle"].ToString().Split(',');
			float x1 = float.Parse(as0[0]);
			float y1 = float.Parse(as0[1]);
			float z1 = float.Parse(as0[2]);
			float speed = float.Parse(param["speed"].ToString());
			MoveCamera(camera,new Vector3(x0,y0,z0),new Vector3(x1,y1,z1),speed);
        } else if (cmd == "setUid") {
            string uid = param["uid"].ToString();
            xSet("sys_uid", uid);
        } else if (cmd == "setDepth") {
			string pageId = param["xview"].ToString();
			string depth = param["depth"].ToString();
			SetDepth(pageId,depth);
		} else if (cmd == "playSound") {
			string page = param["xview"].ToString();
			string path = param["path"].ToString();
			SetPlaySound(page,path);
		} else if (cmd == "updateGPS") {
			delegateUpdateGPSLocationHandle();
        } else if (cmd == "saveViewPos") {
			SaveViewPos(param["xview"].ToString(),param["id"].ToString());
        } else if (cmd == "openGameCamera") {
            GameObject camera = GameObject.Find("Main Camera");
            if(camera != null) {
				camera.GetComponent<Camera>().enabled = true;
			}
		} else if (cmd == "closeGameCamera") {
            GameObject camera = GameObject.Find("Main Camera");
            if(camera != null) {
				camera.GetComponent<Camera>().enabled = false;
			}
        } else if (cmd == "addUICameraCull") {
			int layer = int.Parse(param["layer"].ToString());
			AddUICameraCull(layer);
		} else if (cmd == "removeUICameraCull") {
			RemoveUICameraCull();
		} else if (cmd == "clearScrollView") {
			string page = param["xview"].ToString();
			string id = param["id"].ToString();
			ClearScrollView(page,id);
		} else if (cmd == "openBrowser") {
			string url = param["url"].ToString();
			Application.OpenURL(url);
		} else if (cmd == "showHint") {
			string msg = param["msg"].ToString();
			ShowHint (msg);
        } else if (cmd == "springScrollView") {
			string page = param["xview"].ToString();
			string id = param["id"].ToString();
			float x = float.Parse(param["x"].ToString());
			float y = float.Parse(param["y"].ToString());
			float speed = float.Parse(param["speed"].ToString());
			SpringScrollView(page,id,x,y,speed);
		} else { ProcessCmdExtend(cmd,param); }
	}

	/// <summary>
	/// Saves the UI camera's current mask in cameraCullMask and then limits the camera to one
	/// layer; layer 20 gives mask 1 &lt;&lt; 20 = 1048576. Pair each call with RemoveUICameraCull,
	/// because a second call before removal saves the already limited mask.
	/// </summary>
	public void AddUICameraCull(int layer) {
		cameraCullMask = uiCamera.cullingMask;
		uiCamera.cullingMask = (1 << layer);
	}

	/// <summary>
	/// Restores the mask that AddUICameraCull saved, or -1 (all layers) if it was never called.
	/// </summary>
	public void RemoveUICameraCull() {
		uiCamera.cullingMask = cameraCullMask;
	}
}
