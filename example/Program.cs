using System.IO;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It builds the scene's objects, then opens each argument:
/// a file that exists as a page's markup, anything else as a URL of the kit's licensed entry.
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		new GameObject("Main Camera").AddComponent<Camera>();
		Camera uiCamera = new GameObject("UI Camera").AddComponent<Camera>();
		XViewKit kit = new GameObject("XViewKit").AddComponent<XViewRenderer>();
		kit.uiCamera = uiCamera;
		XViewKit.isShowXViewDebug = true;
		foreach(string arg in args) {
			if(File.Exists(arg)) kit.StartXViewHTM(File.ReadAllText(arg));
			else kit.StartXViewURLx(arg,true);
		}
		while(MonoBehaviour.RunFrame()) {}
	}
}
