using UnityEngine;

/// <summary>
/// One item of a page's markup, as XViewKit.ParseContent reads it.
/// </summary>
public class XViewItem {
	public XViewItemType type;
	public int sort;
	public string id;
	/// <summary>
	/// The id of the div the item sits in; null once a closing &lt;div/&gt; has passed.
	/// </summary>
	public string div;
	public string text;
	public string url;
	public string src;
	public string align;
	public string tween;
	public string alt;
	public string bg;
	public int x;
	public int y;
	public int width;
	public int height;
	public int depth;
	public int fps;
	public bool visible;
	public bool collider;
	public bool wait;
	public bool autoy;
	public bool shrink;
	public bool clamp;
	public bool clear;
	public string textType;
	public string draggable;
	public bool dragspring;
	public bool drag;
	public bool clip;
	public bool bottom;
	public bool isHasFontColor;
	public string fontColor;
	public bool isHasFontSize;
	public int fontSize;
	public bool isHasFontShadow;
	public bool fontShadow;
	public bool isHasFontOutline;
	public bool fontOutline;
	public bool isHasFontFace;
	public string fontFace;
	public bool isHasEffectColor;
	public string effectColor;
	public string gradient;
	public bool isHasOffset;
	public Vector3 offset;
}
