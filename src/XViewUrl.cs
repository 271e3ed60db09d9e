/*
 * Declares view item kinds and an XApp subclass holding two strings.
 */
using UnityEngine;
using UnityEngine.UI;

using TordaVia.SolviBex;

public enum XViewItemType {
	/// <summary>
	/// Later members count up from here, so aEnd is 2.
	/// </summary>
	aStart = 1,
	aEnd,
	label,
	img,
	input,
	scrollviewStart,
	scrollviewEnd,
	font,
	pStart,
	pEnd,
	br,
	divStart,
	divEnd,
};
public class XViewUrl : XApp {
	public string xview;
	public string url;
}
