using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Kit {
	/// <summary>A kit joined with the renderer stand-in on a new GameObject, as the host makes it, with no views left from another test.</summary>
	public static XViewKit New() {
		XViewKit.ClearAll();
		return new GameObject("kit").AddComponent<XViewRenderer>();
	}

	/// <summary>Runs frames until nothing waits (at most about 10 s).</summary>
	public static void Frames() {
		for(int i = 0; i < 1000 && MonoBehaviour.RunFrame(); i++) {}
	}

	/// <summary>A command list, with ' written for ".</summary>
	public static string Cmds(string cmds) {
		return "{\"cmds\":[" + cmds.Replace('\'','"') + "]}";
	}

	public static string TempDir() {
		return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(),"xviewkit-test-" + Guid.NewGuid())).FullName;
	}
}

/// <summary>An HTTP server on 127.0.0.1 that records each request as "path body" and answers
/// with what the test's function gives for the path, or 500 where it gives null.</summary>
public class TestServer : IDisposable {
	HttpListener listener = new HttpListener();
	public string url;
	public List<string> hits = new List<string>();

	public TestServer(Func<string,string> answer) {
		TcpListener free = new TcpListener(IPAddress.Loopback,0);
		free.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
		free.Stop();
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(async () => {
			while(listener.IsListening) {
				HttpListenerContext ctx = await listener.GetContextAsync();
				string path = ctx.Request.Url.AbsolutePath.Substring(1);
				string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
				lock(hits) hits.Add((path + " " + body).Trim());
				string text = answer(path);
				ctx.Response.StatusCode = text == null ? 500 : 200;
				byte[] data = Encoding.UTF8.GetBytes(text ?? "");
				ctx.Response.OutputStream.Write(data,0,data.Length);
				ctx.Response.Close();
			}
		});
	}

	public int Hits(string path) {
		lock(hits) return hits.FindAll(h => h.Split(' ')[0] == path).Count;
	}

	public void Dispose() { listener.Close(); }
}
