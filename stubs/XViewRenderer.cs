// Stand-in for the drawing layer (a renderer, not rebuilt here): it draws nothing. ShowXView builds
// the view's objects and registers them, each item's text kept in a Text; the other calls are logged.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TordaVia.SolviBex;

public class XViewRenderer : XViewKit {
	public override void ShowXView(XHttpResponse xhr,List<XViewItem> xis,bool isCache) {
		GameObject root = new GameObject("panel." + xhr.id);
		root.layer = XViewLayer;
		Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
		objects[root.name] = root;
		string shown = "";
		foreach(XViewItem xi in xis) {
			if(string.IsNullOrEmpty(xi.id)) continue;
			GameObject go = new GameObject(xi.id);
			go.transform.parent = root.transform;
			go.transform.localPosition = new Vector3(xi.x,-xi.y,0);
			go.SetActive(xi.visible);
			go.AddComponent<Text>().text = xi.text;
			objects[xi.id] = go;
			shown += "\n  " + xi.id + (xi.text != null ? " `" + xi.text + "`" : "") + " at " + go.transform.localPosition;
		}
		xviews[xhr.id] = objects;
		SetXViewAlign(root,xhr,xhr.width,xhr.height);
		xDebug("ShowXView " + root.name + " at " + root.transform.localPosition + shown);
	}

	public override string GetText(string xv,string id) {
		GameObject go = FindXViewObject(xv,id);
		return go != null ? go.GetComponent<Text>().text : "";
	}

	public override void SetText(string xv,string id,string text) {
		GameObject go = FindXViewObject(xv,id);
		if(go != null) go.GetComponent<Text>().text = text;
	}

	public override void SetRemoveTween(XHttpResponse xhr,bool isDestroy) {
		GameObject root = GetXViewRoot(xhr.id);
		if(isDestroy) SuperDestroyXView(xhr.id);
		else if(root != null) root.SetActive(false);
	}

	public override void HideView(string id) { HideViewEx(id); }

	public override bool ShowView(string xview,bool canRefresh) {
		GameObject root = GetXViewRoot(xview);
		if(root != null) root.SetActive(true);
		return root != null;
	}

	public override void StartDestroyMask(GameObject mask) { Destroy(mask); }

	void xLog(string call,params object[] args) { xDebug(call + "(" + string.Join(",",args) + ")"); }

	public override void SetLink(string a,string b,string c) { xLog("SetLink",a,b,c); }
	public override void SetRotate(string a,string b,int c) { xLog("SetRotate",a,b,c); }
	public override void SetAlpha(string a,string b,int c) { xLog("SetAlpha",a,b,c); }
	public override void SetTagPos(string pageId,string tagId,int x,int y) { xLog("SetTagPos",pageId,tagId,x,y); }
	public override void SetVisible(string pageId,string tagId,bool visible) { xLog("SetVisible",pageId,tagId,visible); }
	public override void SetViewVisible(string pageId,bool visible) { xLog("SetViewVisible",pageId,visible); }
	public override void SetDivVisible(string pageId,string divId,bool visible) { xLog("SetDivVisible",pageId,divId,visible); }
	public override void SetImgWidth(string a,string b,int c,bool d) { xLog("SetImgWidth",a,b,c,d); }
	public override void SetImgHeight(string a,string b,int c,bool d) { xLog("SetImgHeight",a,b,c,d); }
	public override void SetImgSrc(string a,string b,string c) { xLog("SetImgSrc",a,b,c); }
	public override void PlayViewAnimation(string a,string b) { xLog("PlayViewAnimation",a,b); }
	public override void MoveViewAnimation(string a,string b) { xLog("MoveViewAnimation",a,b); }
	public override void ProcessCmdExtend(string cmd,Hashtable param) { xLog("ProcessCmdExtend",cmd,GetHastableKeys(param)); }
	public override void ShowLoading(string url) { xLog("ShowLoading",url); }
	public override void SaveViewPos(string a,string b) { xLog("SaveViewPos",a,b); }
	public override void SetClipBoard(string a) { xLog("SetClipBoard",a); }
	public override void HideLoading() { xLog("HideLoading"); }
	public override void SetPivotLeft(string pageId,string tagId) { xLog("SetPivotLeft",pageId,tagId); }
	public override void SetTweenScale(string pageId,string tagId,string scale,float time) { xLog("SetTweenScale",pageId,tagId,scale,time); }
	public override void SetTagTweenAlpha(string pageId,string tagId,float time) { xLog("SetTagTweenAlpha",pageId,tagId,time); }
	public override void SetPlaySound(string xview,string soundpath) { xLog("SetPlaySound",xview,soundpath); }
	public override void ClearScrollView(string xview,string id) { xLog("ClearScrollView",xview,id); }
	public override void SpringScrollView(string xview,string id,float dx,float dy,float speed) { xLog("SpringScrollView",xview,id,dx,dy,speed); }
	public override void ShowHint(string msg) { xLog("ShowHint",msg); }
	public override void SetScrollViewOffset(string pageId,string svId,int dx,int dy) { xLog("SetScrollViewOffset",pageId,svId,dx,dy); }
	public override void MoveView(string pageId,int dx,int dy) { xLog("MoveView",pageId,dx,dy); }
	public override void SetDepth(string xview,string id) { xLog("SetDepth",xview,id); }
}
