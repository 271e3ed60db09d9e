/*
 * xUnit tests that drive an XViewKit by loading view markup with StartXViewHTM and sending JSON
 * command lists through ProcessCmds. Results are then checked through the kit's static lookups,
 * GameObject.Find, the hits recorded by a TestServer and captured console output. Each test starts
 * from Kit.New(), and Kit.Frames() lets deferred work such as requests and delayed destroys finish
 * before the assertions.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ViewTests {
	[Fact]
	public void SubmitsAFormWithItsInputsHiddenValueAndGPS() {
		XViewKit kit = Kit.New();
		int posts = 0;
		using TestServer server = new TestServer(path => path == "post" && posts++ == 0 ? null : "id: thanks\n\n<label id=`t` text=`Thanks` />");
		// updateGPS reads this fix, which supplies the 1.5 and 2.5 expected in the posted form.
		Input.location.lastData = new LocationInfo { latitude = 1.5f,longitude = 2.5f };
		kit.StartXViewHTM("id: form\nsubmit_gps: true\ninput_hidden: h1\n\n<input id=`name` /><label id=`note` text=`x` /><xframe/>id: plain\n\n<input id=`q` text=`hi` />");

		kit.ProcessCmds(Kit.Cmds("{'cmd':'updateGPS'},{'cmd':'setText','xview':'form','id':'name','text':'Ann Lee'},"
			+ "{'cmd':'submit','xview':'form','url':'submit://" + server.url + "post'},{'cmd':'submit','xview':'plain','url':'" + server.url + "plain'}"));
		Kit.Frames();

		// The space in "Ann Lee" is encoded as '+', input_hidden adds input-hidden=h1, submit_gps
		// appends the coordinates, and the label note is not sent.
		string form = "post name=Ann+Lee&input-hidden=h1&sys_latitude=1.5&sys_longitude=2.5";
		// The same body is expected twice, with the first of those requests being the one answered
		// with null.
		Assert.Equal(new[] { form,form },server.hits.FindAll(h => h.StartsWith("post ")));
		// The plain view has no submit_gps, so only its own input is sent.
		Assert.Contains("plain q=hi",server.hits);
		Assert.Equal("Thanks",kit.GetText("thanks","t"));
	}

	[Fact]
	public void RunsEachCommandToItsAction() {
		XViewKit kit = Kit.New();
		kit.StartXViewHTM("id: cmds\n\n<label id=`a` text=`old` />");
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured because openBrowser and unhandled commands only show up as
		// log lines; it is restored before the asserts.
		Console.SetOut(log);

		kit.ProcessCmds(Kit.Cmds("{'cmd':'xSet','key':'k','value':'v'},{'cmd':'setAutoY','id':'cmds','y':40},"
			+ "{'cmd':'openBrowser','url':'http://example.org/'},{'cmd':'shake','xview':'cmds'}"));
		Console.SetOut(console);

		Assert.Equal(("v",40),(XViewKit.xGet("k"),XViewKit.GetXhr("cmds").autoY));
		Assert.Contains("OpenURL: http://example.org/",log.ToString());
		// shake has no built-in action here, so it reaches ProcessCmdExtend.
		Assert.Contains("ProcessCmdExtend(shake,",log.ToString());
	}

	[Fact]
	public void HidesDestroysAndClearsViews() {
		XViewKit kit = Kit.New();
		// Single quotes become double quotes so the embedded cmds values are valid JSON.
		kit.StartXViewHTM(("id: top\nhide_cmds: {'cmds':[{'cmd':'xSet','key':'hidden','value':'top'}]}\n"
			+ "destroy_cmds: {'cmds':[{'cmd':'xSet','key':'destroyed','value':'top'}]}\n\n<label id=`a` />"
			+ "<xframe/>id: sub\nparentxview: top\n\n<label id=`sub` /><xframe/>id: fixed\ndestroy: false\n\n<label id=`fixed` />").Replace('\'','"'));

		kit.ProcessCmds(Kit.Cmds("{'cmd':'hideView','xview':'top'}"));
		Assert.Equal("top",XViewKit.xGet("hidden"));
		// GameObject.Find skips inactive objects, so a hidden panel is not found.
		Assert.Null(GameObject.Find("panel.top"));
		kit.ProcessCmds(Kit.Cmds("{'cmd':'showView','xview':'top'},{'cmd':'destroyView','xview':'top'}"));
		Assert.Equal("top",XViewKit.xGet("destroyed"));
		Assert.Null(XViewKit.GetXhr("top"));
		// sub names top as its parentxview, so destroying top removes it too.
		Assert.Null(XViewKit.GetXhr("sub"));
		Assert.Null(GameObject.Find("label.sub"));

		kit.ProcessCmds(Kit.Cmds("{'cmd':'superDestroyView','xview':'fixed'}"));
		// destroy: false makes superDestroyView leave the view in place until setDestroy turns it
		// on.
		Assert.NotNull(XViewKit.GetXViewRoot("fixed"));
		kit.ProcessCmds(Kit.Cmds("{'cmd':'setDestroy','xview':'fixed','destroy':true},{'cmd':'superDestroyView','xview':'fixed'}"));
		Assert.Null(XViewKit.GetXViewRoot("fixed"));
		Assert.Null(GameObject.Find("label.fixed"));

		kit.StartXViewHTM("id: last\n\n<label id=`d` />");
		XViewKit.ClearAll();
		Assert.Empty(XViewKit.xhrs);
		Assert.Empty(XViewKit.xviews);
		Assert.Equal("0",XViewKit.xGet("xview.last"));
	}

	[Fact]
	public void FindsViewsTheirObjectsAndTheTopView() {
		XViewKit kit = Kit.New();
		kit.StartXViewHTM("id: low\ndepth: 1\nenterkey_cmds: {}\nesckey_cmds: {}\n\n<input id=`q` />"
			+ "<xframe/>id: high\ndepth: 5\nenterkey_cmds: {}\n\n<img id=`i` /><xframe/>id: m.[Mask]\n\n");

		Assert.Same(GameObject.Find("panel.low"),XViewKit.GetXViewRoot("low"));
		Assert.Equal("input.q",XViewKit.FindXViewObject("low","q").name);
		Assert.Equal("img.i",XViewKit.FindXViewObject("high","i").name);
		Assert.Null(XViewKit.FindXViewObject("low","i"));
		// Depth 5 puts high on top, only low has esckey_cmds, and the id m.[Mask] counts as one
		// mask.
		Assert.Equal(("high","high","low",1),(XViewKit.GetTopXhr(false,false).id,XViewKit.GetTopXhrWithEnterKey().id,XViewKit.GetTopXhrWithEscKey().id,XViewKit.GetMaskCount()));

		// A higher view with stop_key_cmd blocks both key lookups.
		kit.StartXViewHTM("id: modal\ndepth: 9\nstop_key_cmd: true\n\n");
		Assert.Null(XViewKit.GetTopXhrWithEnterKey());
		Assert.Null(XViewKit.GetTopXhrWithEscKey());
	}

	[Fact]
	public void PlacesAViewByItsAlignOffsetAndWindowPos() {
		XViewKit kit = Kit.New();
		kit.StartXViewHTM("id: box\nwidth: 200\nheight: 100\nalign: right-bottom\noffset: 5,10,0\n\n<label id=`a` />");
		// With a 1280x720 screen, right-bottom gives x = 640 - 100 + 5 = 545 and y = -360 + 50 -
		// 10 = -320.
		Assert.Equal(new Vector3(1280 / 2 - 100 + 5,-720 / 2 + 50 - 10,0),XViewKit.GetXViewRoot("box").transform.localPosition);

		kit.ProcessCmds(Kit.Cmds("{'cmd':'setWindowPos','xview':'box','x':5,'y':7}"));
		// Window positions count from the top-left: x = -540 + 5 = -535, y = 310 - 7 = 303.
		Assert.Equal(new Vector3((200 - 1280) / 2 + 5,-(100 - 720) / 2 - 7,0),XViewKit.GetXViewRoot("box").transform.localPosition);
	}

	[Fact]
	public void InstantiatesAndDestroysObjectsLater() {
		XViewKit kit = Kit.New();
		Resources.folder = Kit.TempDir();
		// An empty prefab file is enough for res box to resolve.
		File.WriteAllText(Path.Combine(Resources.folder,"box.prefab"),"");
		GameObject stage = new GameObject("stage") { layer = 3 };

		kit.ProcessCmds(Kit.Cmds("{'cmd':'instObject','root':'stage','res':'box','name':'crate'},"
			+ "{'cmd':'instObject','root':'stage','res':'box','name':'crate7','layer':7},{'cmd':'destroyObject','id':'crate','delay':0.05}"));
		GameObject crate = GameObject.Find("crate");
		// Without a layer field the object takes its root's layer 3, while crate7 gets 7.
		Assert.Equal((stage.transform,3,7),(crate.transform.parent,crate.layer,GameObject.Find("crate7").layer));
		// The 0.05 s destroy delay passes here, so only crate goes away.
		Kit.Frames();

		Assert.Null(GameObject.Find("crate"));
		Assert.NotNull(GameObject.Find("crate7"));
	}
}
