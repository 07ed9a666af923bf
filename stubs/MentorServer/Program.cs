// Replacement for the analytics events server (Mentor's logBatchEvent endpoint), for local runs
// and tests: listens on http://127.0.0.1:PORT/ only. A POST to .../logBatchEvent/ has its batch
// signature and each event's signature checked with the app secret by the SDK's own rule
// (HMACAuthenticator/QueryWriter), its events printed, and the answer is
// {"authentication":<all signatures good>,"success":<parsed and authenticated>}. GET answers a
// page that ConnectionTester's check accepts.
// Usage: MentorServer [--port 8085] [--secret SECRET]
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using LitJson;
using SoltaVex.Mentor;

public static class Program
{
	// The secret the game's PlatformUtils.StartAnalytics sets (its release placeholder).
	private const string DefaultSecret = "YOUR_MENTOR_APP_SECRET";
	private const string Page = "<!doctype html><html itemscope itemtype=\"http://schema.org/WebPage\"><head><title>Mentor stand-in</title></head><body>Mentor events server stand-in</body></html>";
	private static string secret = DefaultSecret;

	public static int Main(string[] args)
	{
		int port = 8085;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--port") port = int.Parse(args[++i]);
			else if (args[i] == "--secret") secret = args[++i];
		}
		// QueryWriter reads Mentor.Instance.config.
		Mentor.Instance.Setup(new MentorConfig { appSecret = secret }, null);

		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("MentorServer listening on http://127.0.0.1:" + port + "/");
		while (true)
		{
			HttpListenerContext ctx = listener.GetContext();
			try { Handle(ctx); }
			catch (Exception e) { Console.WriteLine("MentorServer error: " + e.Message); }
			finally { ctx.Response.Close(); }
		}
	}

	private static void Handle(HttpListenerContext ctx)
	{
		HttpListenerRequest req = ctx.Request;
		string path = req.Url.AbsolutePath;
		if (req.HttpMethod == "GET")
		{
			Reply(ctx, 200, "text/html", Page);
		}
		else if (req.HttpMethod == "POST" && path.EndsWith("logBatchEvent/"))
		{
			string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
			bool auth = false, success = false;
			try
			{
				var form = HttpUtility.ParseQueryString(body);
				var fields = new Hashtable();
				foreach (string key in form.AllKeys) if (key != null) fields[key] = form[key];
				auth = SignatureOk(fields);
				JsonData events = JsonMapper.ToObject(form["events"]);
				for (int i = 0; i < events.Count; i++)
				{
					var ev = new Hashtable();
					foreach (string key in events[i].Keys)
					{
						JsonData v = events[i][key];
						ev[key] = v == null ? "" : v.IsString ? (string)v : v.ToJson();
					}
					bool evOk = SignatureOk(ev);
					auth &= evOk;
					var keys = new List<string>();
					foreach (string k in ev.Keys) keys.Add(k);
					keys.Sort(StringComparer.Ordinal);
					Console.WriteLine("event " + ev["event"] + " user " + UserId(ev) + " signature " + (evOk ? "ok" : "BAD") + " keys " + string.Join(",", keys));
				}
				success = auth;
				Console.WriteLine("batch of " + events.Count + " from app " + form["appId"] + ": authentication " + auth + ", success " + success);
			}
			catch (Exception e)
			{
				Console.WriteLine("batch not parsed: " + e.Message);
			}
			Reply(ctx, 200, "application/json", "{\"authentication\":" + (auth ? "true" : "false") + ",\"success\":" + (success ? "true" : "false") + "}");
		}
		else
		{
			Reply(ctx, 404, "text/plain", "not found");
		}
	}

	// The SDK's rule: drop "signature", sign the rest with the app secret, compare.
	private static bool SignatureOk(Hashtable fields)
	{
		string given = fields["signature"] as string;
		var copy = new Hashtable(fields);
		copy.Remove("signature");
		HMACAuthenticator.SignData(copy, secret);
		return given != null && given == (string)copy["signature"];
	}

	private static string UserId(Hashtable ev)
	{
		try { return JsonMapper.ToObject((string)ev["user"])["id"].ToString(); }
		catch (Exception) { return "?"; }
	}

	private static void Reply(HttpListenerContext ctx, int status, string type, string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = type + "; charset=utf-8";
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
	}
}
