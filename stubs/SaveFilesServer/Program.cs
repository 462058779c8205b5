// Stand-in for the save-backup server that SaveServer posts to: https://saves.example/saveFiles.php
// Usage: SaveFilesServer PORT   (listens on http://127.0.0.1:PORT/, any path; data kept in memory)
// Form fields (urlencoded or multipart): action=save|load, saveID, savePASS, datas.
//   save: stores datas under saveID and answers "ok"; "noPass" if saveID is held under another password.
//   load: answers the stored datas if saveID and savePASS match, else "fail". Anything else: "fail".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

static class SaveFilesServer
{
	static readonly Dictionary<string, string[]> saves = new Dictionary<string, string[]>(); // id -> {pass, datas}

	static int Main(string[] args)
	{
		if (args.Length < 1 || !int.TryParse(args[0], out int port)) { Console.Error.WriteLine("usage: SaveFilesServer PORT"); return 2; }
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Action<PosixSignalContext> stop = c => { c.Cancel = true; listener.Stop(); };
		using var sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop);
		using var sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, stop);
		Console.WriteLine("SaveFilesServer listening on http://127.0.0.1:" + port + "/");
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch (Exception) { break; } // stopped by a signal
			string reply;
			try { reply = Handle(ReadForm(ctx.Request)); } catch (Exception e) { reply = "fail"; Console.Error.WriteLine(e.Message); }
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
		return 0;
	}

	static string Handle(Dictionary<string, string> f)
	{
		string action = Get(f, "action"), id = Get(f, "saveID"), pass = Get(f, "savePASS");
		saves.TryGetValue(id, out string[] held);
		if (action == "save")
		{
			if (held != null && held[0] != pass) return "noPass";
			saves[id] = new[] { pass, Get(f, "datas") };
			return "ok";
		}
		if (action == "load" && held != null && held[0] == pass) return held[1];
		return "fail";
	}

	static string Get(Dictionary<string, string> f, string key) => f.TryGetValue(key, out string v) ? v : "";

	static Dictionary<string, string> ReadForm(HttpListenerRequest req)
	{
		var form = new Dictionary<string, string>();
		string body;
		using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
		string type = req.ContentType ?? "";
		int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
		if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
		{
			foreach (string part in body.Split("--" + type.Substring(b + 9).Trim('"', ' ')))
			{
				int head = part.IndexOf("\r\n\r\n"), n = part.IndexOf("name=\"");
				if (head < 0 || n < 0 || n > head) continue;
				string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
				string value = part.Substring(head + 4);
				form[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
			}
			return form;
		}
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
			form[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
		}
		return form;
	}
}
