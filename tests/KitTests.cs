using System;
using System.Collections;
using System.IO;
using TordaVia.SolviBex;
using UnityEngine;
using Xunit;

public class KitTests {
	[Fact]
	public void OpensAPageFromMarkupWithHeaderFramesAndItems() {
		XViewKit kit = Kit.New();
		// Backticks stand for quotes, and <xframe/> starts another page with its own header;
		// orphan needs a parent through req_parent and names one that is not open, so it stays
		// closed, while child's parent login is open.
		kit.StartXViewHTM("id: login\nwidth: 400\nalign: left-top\nxdown: a, b\n\n"
			+ "<label id=`title` text=`Sign in` x=10 y=20 /><input id=`name` text=`` x=10 y=60 width=200 />"
			+ "<xframe/>id: child\nparentxview: login\nreq_parent: true\n\n<div id=`d` x=1 y=2 /><img src=`p.png` /><div/><scrollview id=`s` />"
			+ "<xframe/>id: orphan\nparentxview: none\nreq_parent: true\n\n<label id=`o` />");

		XHttpResponse xhr = XViewKit.GetXhr("login");
		Assert.Equal(400,xhr.width);
		Assert.Equal("left-top",xhr.align);
		Assert.True(xhr.destroy);
		Assert.Equal(new[] { "a","b" },xhr.xdown);
		XViewItem label = XViewKit.xxis["login"][0];
		Assert.Equal(XViewItemType.label,label.type);
		// The stored id gets the tag name in front; for a label visible defaults to true and
		// collider to false.
		Assert.Equal(("label.title","Sign in",10,20,true,false),(label.id,label.text,label.x,label.y,label.visible,label.collider));
		XViewItem input = XViewKit.xxis["login"][1];
		// Empty text stays "" rather than null, and an input's textType defaults to "text".
		Assert.Equal(("input.name","",200,"text"),(input.id,input.text,input.width,input.textType));

		Assert.NotNull(XViewKit.GetXhr("child"));
		// Index 1, since the div itself is item 0; the img has no id yet gets one starting with
		// img., and its div is the open div's id.
		XViewItem img = XViewKit.xxis["child"][1];
		Assert.Equal(("d",XViewItemType.img,"p.png"),(img.div,img.type,img.src));
		Assert.StartsWith("img.",img.id);
		XViewItem sv = XViewKit.xxis["child"][3];
		// After <div/> closes the div the scrollview's div is null; drag and clip default to true
		// for it.
		Assert.Equal(("scrollview.s",null,true,true),(sv.id,sv.div,sv.drag,sv.clip));
		Assert.Null(XViewKit.GetXhr("orphan"));
	}

	[Fact]
	public void OpensAPageFileFromTheResourcesFolder() {
		XViewKit kit = Kit.New();
		Resources.folder = Kit.TempDir();
		Directory.CreateDirectory(Path.Combine(Resources.folder,"+XView.Script"));
		File.WriteAllText(Path.Combine(Resources.folder,"+XView.Script","shop.txt"),"\n<label id=`t` text=`Shop` />");

		// With no header the page is filed under the file name, as xxis["shop"] shows; a missing
		// file opens nothing and throws nothing.
		kit.OpenAssetFile("+XView.Script","shop",false);
		kit.OpenAssetFile("+XView.Script","missing",false);

		Assert.Equal("Shop",XViewKit.xxis["shop"][0].text);
		Assert.Null(XViewKit.GetXhr("missing"));
	}

	[Fact]
	public void LoadsAPageOverHttpAndRetriesAFailedAnswerOnce() {
		XViewKit kit = Kit.New();
		int flaky = 0;
		using TestServer server = new TestServer(path => path == "bad" || (path == "flaky" && flaky++ == 0) ? null : "id: " + path + "\n\n<label id=`a` />");
		XViewKit.xSet("sys_server",server.url);

		kit.xViewGet("http",server.url + "page",kit.gameObject,new Action<XWWW>(kit.XViewGetCallBack));
		kit.xViewGet("http","url://flaky",kit.gameObject,new Action<XWWW>(kit.XViewGetCallBack),false);
		XWWW bad = kit.xViewGet("http",server.url + "bad",kit.gameObject,new Action<XWWW>(kit.XViewGetCallBack));
		Kit.Frames();

		Assert.NotNull(XViewKit.GetXhr("page"));
		Assert.NotNull(XViewKit.GetXhr("flaky"));
		// Two hits each: flaky failed and its one retry succeeded; bad failed twice, so status
		// stays 1 and errorTimes counts the single retry.
		Assert.Equal(2,server.Hits("flaky"));
		Assert.Equal(2,server.Hits("bad"));
		Assert.Equal((1,1),(bad.status,bad.errorTimes));
	}

	[Fact]
	public void DownloadsAPagesFilesThenShowsIt() {
		XViewKit kit = Kit.New();
		Application.persistentDataPath = Kit.TempDir();
		int gone = 0;
		using TestServer server = new TestServer(path => path == "gone.bin" && gone++ == 0 ? null : "data of " + path);
		// Three downloads named by xname, each at version 1; gone.bin fails on its first request
		// only.
		string page = "id: dl\nxdown: " + server.url + "a.bin, " + server.url + ".., " + server.url + "gone.bin\nxname: a, bad, gone\nxver: 1, 1, 1\n\n<label id=`t` />";

		// Handed in directly: the page is held back, unshown, while its downloads run.
		kit.HttpResponseHandle(kit.xHttpResponseParser(page,"dl",true));
		Assert.True(XViewKit.IsDownloading());
		Assert.Null(XViewKit.GetXhr("dl"));
		Kit.Frames();

		Assert.False(XViewKit.IsDownloading());
		Assert.NotNull(XViewKit.GetXhr("dl"));
		Assert.Equal("data of a.bin",File.ReadAllText(Path.Combine(Application.persistentDataPath,"a.bin")));
		Assert.Equal("1",XViewKit.xGet("@a.bin_ver"));
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath,"gone.bin")));
		Assert.Equal("",XViewKit.xGet("@gone.bin_ver"));
		// One failed download of three counts as 1; the page is shown all the same, and gone.bin
		// gets no file and no version.
		Assert.Equal("1",XViewKit.xGet("sys_xdown_error"));

		kit.HttpResponseHandle(kit.xHttpResponseParser(page.Replace("..","b.bin").Replace("id: dl","id: dl2"),"dl2",true));
		Kit.Frames();
		// On the second page a.bin, already saved at version 1, is not fetched again; gone.bin's
		// request now succeeds, giving 2 hits in all, so the first run made no retry of it, and
		// the error count drops to 0.
		Assert.Equal(1,server.Hits("a.bin"));
		Assert.Equal(1,server.Hits("b.bin"));
		Assert.Equal(2,server.Hits("gone.bin"));
		Assert.Equal("0",XViewKit.xGet("sys_xdown_error"));
		Assert.NotNull(XViewKit.GetXhr("dl2"));
	}

	[Fact]
	public void EncodesATableAndRunsItAsCommands() {
		XViewKit kit = Kit.New();
		Hashtable cmd = new Hashtable { { "cmd","xSet" },{ "key","json" },{ "value","\"quoted\"" } };
		// The value holds quotes, so the check covers their escaping through encoding and command
		// decoding.
		string json = new Hashtable { { "cmds",new ArrayList { cmd } } }.toJsonString();

		kit.ProcessCmds(json);

		Assert.Equal("\"quoted\"",XViewKit.xGet("json"));
		Hashtable decoded = (Hashtable)XJson.jsonDecode("{\"a\":[1.5,\"x\",true,null,{}]}");
		// Numbers come back as double, null stays null and an empty object becomes an empty
		// Hashtable.
		Assert.Equal(new ArrayList { 1.5,"x",true,null,new Hashtable() },(ArrayList)decoded["a"]);
	}

	[Fact]
	public void SetsSettingsTheUidAndTheGPSLocation() {
		XViewKit kit = Kit.New();
		Input.location.lastData = new LocationInfo { latitude = 51.5f,longitude = -0.25f };

		kit.ProcessCmds(Kit.Cmds("{'cmd':'xSet','key':'k','value':'v'},{'cmd':'setUid','uid':'u7'},{'cmd':'updateGPS'}"));

		Assert.Equal(("v","u7",""),(XViewKit.xGet("k"),XViewKit.xGet("sys_uid"),XViewKit.xGet("unset")));
		Assert.Equal(51.5f,XViewKit.xGetFloat("@sys_latitude"));
		// -0.25f is kept in PlayerPrefs as the text "-0.25".
		Assert.Equal("-0.25",PlayerPrefs.GetString("@sys_longitude"));
	}

	[Fact]
	public void MovesAndSwitchesTheCameras() {
		XViewKit kit = Kit.New();
		GameObject main = new GameObject("Main Camera");
		Camera camera = main.AddComponent<Camera>();
		kit.uiCamera = new GameObject("UI Camera").AddComponent<Camera>();
		kit.uiCamera.cullingMask = 3;

		kit.ProcessCmds(Kit.Cmds("{'cmd':'moveCamera','camera':'Main Camera','pos':'10,0,-4','angle':'0,90,0','speed':0.5},"
			+ "{'cmd':'closeGameCamera'},{'cmd':'addUICameraCull','layer':5}"));
		// Called by hand, since RunFrame runs no Update; 50 steps at speed 0.5 must come within
		// 0.5 of each target.
		for(int i = 0; i < 50; i++) kit.UpdateCamera();

		Assert.True(Vector3.Distance(main.transform.localPosition,new Vector3(10,0,-4)) < 0.5f);
		Assert.True(Vector3.Distance(main.transform.localEulerAngles,new Vector3(0,90,0)) < 0.5f);
		Assert.False(camera.enabled);
		// Layer 5 becomes the mask 1 << 5 = 32, replacing 3; removeUICameraCull then puts the 3
		// back.
		Assert.Equal(1 << 5,kit.uiCamera.cullingMask);
		kit.ProcessCmds(Kit.Cmds("{'cmd':'openGameCamera'},{'cmd':'removeUICameraCull'}"));
		Assert.True(camera.enabled);
		Assert.Equal(3,kit.uiCamera.cullingMask);
		// The scene list is static, so the camera is removed to keep later tests from finding it
		// by name.
		UnityEngine.Object.Destroy(main);
	}

	[Fact]
	public void ReadsItemValuesAndColours() {
		string itm = "id=`a b` x=3 autoy=true y=4.5 clip=true";
		// autoy=true comes before y=4.5, so reading 4.5 proves the lookup matches whole names; a
		// missing name reads as 0, and backticks let a value hold a space.
		Assert.Equal(("a b",3f,4.5f,0f),(XViewKit.xGetXviewItemString(itm,"id"),XViewKit.xGetXviewItemFloat(itm,"x"),XViewKit.xGetXviewItemFloat(itm,"y"),XViewKit.xGetXviewItemFloat(itm,"depth")));
		Assert.True(XViewKit.xGetXviewItemBool(itm,"clip"));
		// The middle value is negated: "1,2,3" gives (1, -2, 3).
		Assert.Equal(new Vector3(1,-2,3),XViewKit.xGetXviewVector3("1,2,3"));

		// Each pair of hex digits is one byte: ff 255, 80 128, 00 0; a three-digit code gives all
		// zeros.
		Assert.Equal(new byte[] { 255,128,0 },XViewKit.xGetColorByHex("ff8000"));
		Assert.Equal(new byte[3],XViewKit.xGetColorByHex("f80"));
		Assert.Equal(new Color32(255,128,0,64),XViewKit.xGetColorRGBAByHex("ff800040"));
		// The alpha pair 40 is 64; six digits are not read as RGBA and give opaque white.
		Assert.Equal(new Color32(255,255,255,255),XViewKit.xGetColorRGBAByHex("ff8000"));
		// Here the fourth pair, cf, comes back as 207.
		Assert.Equal(new byte[] { 255,128,0,207 },XViewKit.xGetEffectColorByHex("ff8000cf"));
	}

	[Fact]
	public void TheLicenceGateRunsNothingWhileTheSerialIsRefused() {
		XViewKit kit = Kit.New();
		using TestServer server = new TestServer(path => "<label id=`a` />");
		XViewKit.xSet("@sys_xsnid","a-serial-the-service-refuses");

		kit.StartXViewURLx("cmd://{`cmds`:[{`cmd`:`xSet`,`key`:`gate`,`value`:`open`}]}",false);
		kit.StartXViewURLx(server.url + "page",false);
		Kit.Frames();

		Assert.False(kit.IsXSNID());
		Assert.Equal("",XViewKit.xGet("gate"));
		Assert.Empty(server.hits);
	}
}
