using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using LitJson;
using SoltaVex;
using SoltaVex.Mentor;
using UnityEngine;
using Xunit;

// The analytics path end to end: MentorLogger's signed batches to an events server on 127.0.0.1,
// and its disk cache across a restart.
public class AnalyticsTests : IDisposable
{
	private const string Secret = "test-secret";
	private readonly string url0 = MentorLogger.MENTOR_URL, check0 = ConnectionTester.connectionCheckUrl;
	private readonly float poll0 = ConnectionTester.pollSeconds;
	private readonly bool logs0 = ConnectionTester.showDebugLogs;
	private HttpListener listener;
	// The form fields of each batch the listener took; the first failPosts batches get an HTTP 500.
	private readonly ConcurrentQueue<Hashtable> batches = new ConcurrentQueue<Hashtable>();
	private int failPosts;

	public void Dispose()
	{
		ConnectionTester.StopConnectionPolling();
		listener?.Close();
		MentorLogger.MENTOR_URL = url0;
		ConnectionTester.connectionCheckUrl = check0;
		ConnectionTester.pollSeconds = poll0;
		ConnectionTester.showDebugLogs = logs0;
	}

	private static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// A fresh engine (a restart) with a new MentorLogger pointed at port; the cache file is kept.
	private static void StartLogger(int port, string cacheFile)
	{
		Engine.Reset();
		ConnectionTester.StopConnectionPolling();
		ConnectionTester.pollSeconds = 0.2f;
		Program.SetServer("http://127.0.0.1:" + port);
		var config = new MentorConfig { appSecret = Secret, clientVersion = "test", cacheSendAttemptSeconds = 0.1f, cachedEventsFilePath = cacheFile };
		Mentor.Instance.Setup(config, new TestUser());
		Mentor.Instance.AddLogger<MentorLogger>();
	}

	// The events server's part: the check page, and each batch's form fields kept.
	private void Listen(int port)
	{
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new System.Threading.Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext ctx = listener.GetContext();
					string reply = "<html itemtype=\"http://schema.org/WebPage\"></html>";
					if (ctx.Request.HttpMethod == "POST" && failPosts > 0)
					{
						failPosts--;
						ctx.Response.StatusCode = 500;
					}
					else if (ctx.Request.HttpMethod == "POST")
					{
						var form = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
						var fields = new Hashtable();
						foreach (string key in form.AllKeys) fields[key] = form[key];
						batches.Enqueue(fields);
						reply = "{\"authentication\":true,\"success\":true}";
					}
					byte[] bytes = Encoding.UTF8.GetBytes(reply);
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
					ctx.Response.Close();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
	}

	// The server's check: drop "signature", sign the rest with the secret, compare.
	private static bool SignatureOk(Hashtable fields)
	{
		var copy = new Hashtable(fields);
		copy.Remove("signature");
		HMACAuthenticator.SignData(copy, Secret);
		return (string)fields["signature"] == (string)copy["signature"];
	}

	private static List<Hashtable> Events(Hashtable batch)
	{
		JsonData events = JsonMapper.ToObject((string)batch["events"]);
		var list = new List<Hashtable>();
		for (int i = 0; i < events.Count; i++)
		{
			var ev = new Hashtable();
			foreach (string key in events[i].Keys) ev[key] = (string)events[i][key];
			list.Add(ev);
		}
		return list;
	}

	[Fact]
	public void MentorLoggerSendsASignedBatchThatChecks()
	{
		string dir = TestSupport.FreshEngine();
		int port = FreePort();
		Listen(port);
		StartLogger(port, Path.Combine(dir, "eventCache.dat"));
		// The first try gets a server error: the batch is kept and sent again.
		failPosts = 1;
		Mentor.Instance.SendBatchEvents(new List<MentorEvent> { new ActionEvent("Manager", "Flat Tyrell"), new ActionEvent("Upgrade", "x3") });

		Hashtable batch = null;
		Assert.True(TestSupport.StepUntil(() => batches.TryDequeue(out batch), 10), "the batch was not sent again after a server error");
		Assert.True(SignatureOk(batch), "the batch signature does not check");
		List<Hashtable> events = Events(batch);
		Assert.Equal(new[] { "Manager", "Upgrade" }, events.Select(e => (string)e["name"]));
		Assert.All(events, e => Assert.True(SignatureOk(e), "an event signature does not check"));
	}

	[Fact]
	public void AnEventCachedWhileTheServerIsDownIsSentOnceAfterARestart()
	{
		string dir = TestSupport.FreshEngine();
		string cacheFile = Path.Combine(dir, "eventCache.dat");
		// A corrupt cache file from an earlier run: the logger goes on and writes the file anew.
		File.WriteAllText(cacheFile, "corrupt");
		int port = FreePort();
		bool polled = false;
		ConnectionTester.ConnectionStatusUpdate heard = c => polled = true;
		ConnectionTester.OnConnectionStatusUpdate += heard;
		try
		{
			// Server down: the check fails, the events stay in the cache file; a save that fails (the
			// file locked) does not stop the next one.
			StartLogger(port, cacheFile);
			Assert.True(TestSupport.StepUntil(() => polled, 10), "the connection was never checked");
			Predicate<string> saveFailed = l => l.StartsWith("Could not save cached events");
			using (File.Open(cacheFile, FileMode.Open, FileAccess.Read, FileShare.None))
				Assert.Contains(TestSupport.CaptureLog(() => Mentor.Instance.SendEvent(new ActionEvent("locked")), saveFailed), saveFailed);
			Mentor.Instance.SendEvent(new ActionEvent("offline"));
			Assert.True(TestSupport.StepUntil(() => new FileInfo(cacheFile).Length > "corrupt".Length, 5), "the events were not cached on disk");
			TestSupport.StepUntil(() => false, 0.5f);
		}
		finally { ConnectionTester.OnConnectionStatusUpdate -= heard; }

		// Restart with the server up: the cached event is sent.
		Listen(port);
		StartLogger(port, cacheFile);
		Hashtable batch = null;
		Assert.True(TestSupport.StepUntil(() => batches.TryDequeue(out batch), 10), "the cached events were not sent after the restart");
		Assert.Equal(new[] { "locked", "offline" }, Events(batch).Select(e => (string)e["name"]));

		// Another restart: what was sent has left the cache and is not sent again.
		TestSupport.StepUntil(() => false, 0.5f);
		StartLogger(port, cacheFile);
		TestSupport.StepUntil(() => false, 1.5f);
		Assert.Empty(batches);
	}

	[Fact]
	public void TheMentorTestSceneSetsUpAndSendsOnce()
	{
		TestSupport.FreshEngine();
		ConnectionTester.StopConnectionPolling();
		ConnectionTester.pollSeconds = 0.2f;
		Program.SetServer("http://127.0.0.1:" + FreePort());
		int polls = 0;
		ConnectionTester.ConnectionStatusUpdate heard = c => polls++;
		ConnectionTester.OnConnectionStatusUpdate += heard;
		List<string> lines;
		try
		{
			Scenes.Register();
			Scenes.BuildTestScene("MentorTest");
			lines = TestSupport.CaptureLog(() => { UnityEngine.SceneManagement.SceneManager.LoadScene(0); TestSupport.StepUntil(() => polls >= 3, 10); });
		}
		finally { ConnectionTester.OnConnectionStatusUpdate -= heard; }
		Assert.True(polls >= 3, "the connection was not polled three times");
		Assert.Single(lines, l => l == "Sending individual events...");
	}

	[Fact]
	public void TheGamesSessionEndOnQuitReachesTheCacheFile()
	{
		string dir = TestSupport.FreshEngine();
		ConnectionTester.StopConnectionPolling();
		GameController.started = GameController.MODE_GOT = GameController.SPECIAL_EVENT = false;
		TextReader input = Console.In;
		Console.SetIn(new StringReader("wait 8\nquit\n"));
		try { Program.Main(new[] { "--data", dir, "--server", "http://127.0.0.1:" + FreePort() }); }
		finally { Console.SetIn(input); }
		Assert.True(UnityEngine.Object.FindObjectOfType<GameController>().loaded, "the game did not load");
		Assert.Contains("sessionEnd", Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(dir, "eventCache.dat"))));
	}
}
