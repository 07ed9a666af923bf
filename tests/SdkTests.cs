/*
 * Tests the Mentor analytics client: the JSON line a DebugLogger prints for each event kind,
 * purchase amounts under a comma culture, Unix time stamps, required user stats, the HMAC
 * signature, logger registration and sending before setup. Most tests start with
 * TestSupport.FreshEngine and Mentor.Instance.Setup with a TestUser whose stats supply id and
 * level. With debug events on, each event sent here yields one log line, which the tests parse
 * with LitJson.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using SoltaVex.Mentor;
using UnityEngine;
using Xunit;

public class SdkTests : InvariantCultureTests
{
	private static MentorConfig Config(bool debug)
	{
		// The client version "test" comes back as appVersion in every event, and the event cache
		// file goes in the test's data folder.
		return new MentorConfig { showDebugEvents = debug, clientVersion = "test", cachedEventsFilePath = Path.Combine(Application.persistentDataPath, "eventCache.dat") };
	}

	[Fact]
	public void DebugLoggerPrintsEachEventKindWithItsKeys()
	{
		TestSupport.FreshEngine();
		Mentor.Instance.Setup(Config(true), new TestUser());
		var currency = new CurrencyEvent();
		// One incoming currency entry gives the event a currencyIn key to check.
		currency.AddCurrencyIn("gold", 5, "store", null);
		// Each case holds an event, its expected event name and one key its JSON must carry. A
		// quest end with false is named questFail.
		var cases = new (MentorEvent e, string name, string key)[]
		{
			(new ABTestEvent("t", "g"), "abTest", "groupName"),
			(new AchievmentEvent("a", 10), "achievement", "points"),
			(new ActionEvent("act"), "action", "source"),
			(new AwardEvent("t", "s", "n", "d", 1, 1, "src", "sub"), "award", "itemDisplayName"),
			(new InstallEvent(InstallEvent.InstallType.New, null, null), "install", "subsource"),
			(new PushNotificationEvent(PushNotificationEvent.NotificationType.Set, "n", null), "pushNotification", "type"),
			(new SocialPushEvent(SocialPushEvent.SocialPushType.RateApp, "s", "ss"), "socialPush", "type"),
			(new QuestBeginEvent("q", null, 0, 0), "questBegin", "chainTotalSteps"),
			(new QuestEndEvent("q", null, 0, 0, false), "questFail", "questName"),
			(currency, "currency", "currencyIn"),
			(new PurchaseEvent("CAD", 4.99f, "tx", "currency", "premium", "bucks", 100, 1, "Bucks"), "purchase", "revenue"),
			(new ErrorEvent("trace", "t", "r", "u", "s", "ss"), "error", "trace"),
			(new SessionBeginEvent(), "sessionBegin", "user"),
			(new SessionEndEvent(null, null, "quit"), "sessionEnd", "duration"),
		};
		foreach (var c in cases)
		{
			List<string> lines = TestSupport.CaptureLog(() => Mentor.Instance.SendEvent(c.e));
			JsonData json = JsonMapper.ToObject(lines.Single());
			Assert.Equal(c.name, (string)json["event"]);
			Assert.True(json.Keys.Contains(c.key), c.name + " lacks " + c.key);
			// Every event carries the TestUser id and the configured client version.
			Assert.Equal("user-1", (string)json["user"]["id"]);
			Assert.Equal("test", (string)json["appVersion"]);
		}
		// cases[6] is the RateApp social push, whose type is written as rate-app.
		Assert.Equal("rate-app", (string)JsonMapper.ToObject(TestSupport.CaptureLog(() => Mentor.Instance.SendEvent(cases[6].e)).Single())["type"]);
	}

	[Fact]
	public void PurchaseAmountsHaveADotDecimalInACommaCulture()
	{
		TestSupport.FreshEngine();
		MentorConfig config = Config(true);
		config.platformRevenueCutPercent = 0.5f;
		Mentor.Instance.Setup(config, new TestUser());
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		var purchase = new PurchaseEvent("EUR", 4.99f, "tx", "currency", "premium", "bucks", 100, 1, "Bucks");
		JsonData json = JsonMapper.ToObject(TestSupport.CaptureLog(() => Mentor.Instance.SendEvent(purchase)).Single());
		// 4.99 keeps its dot decimal in de-DE, and revenue is the cost halved by the 0.5 cut,
		// 2.495.
		Assert.Equal("4.99", (string)json["cost"]);
		Assert.Equal("2.495", (string)json["revenue"]);
	}

	[Fact]
	public void UnixTimeStampsCountFrom1970Utc()
	{
		long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		long ms = SoltaVex.TimeUtils.GetUnixTimeStampInMilliseconds(), s = SoltaVex.TimeUtils.GetUnixTimeStampInSeconds();
		long after = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		// Both stamps must fall between readings taken around them. The seconds are checked
		// against the millisecond bounds divided by 1000.
		Assert.InRange(ms, before, after);
		Assert.InRange(s, before / 1000, after / 1000);
	}

	[Fact]
	public void EventWithoutIdOrLevelThrows()
	{
		TestSupport.FreshEngine();
		var user = new TestUser();
		Mentor.Instance.Setup(Config(true), user);
		user.stats.Remove("id");
		// Each required key is removed in turn, and the exception names the missing one.
		Assert.Equal("User stats are missing required key: id", Assert.Throws<Exception>(() => Mentor.Instance.SendEvent(new ActionEvent("a"))).Message);
		user.stats["id"] = "x";
		user.stats.Remove("level");
		Assert.Equal("User stats are missing required key: level", Assert.Throws<Exception>(() => Mentor.Instance.SendEvent(new ActionEvent("a"))).Message);
	}

	[Fact]
	public void SignatureFollowsTheRule()
	{
		TestSupport.FreshEngine();
		Mentor.Instance.Setup(Config(false), new TestUser());
		var data = new Hashtable { { "b", "x y*(~)" }, { "A", true }, { "list", new List<int> { 1, 2 } } };
		// SignData adds a signature entry to the same hashtable. In the query, true becomes 1 and
		// the list its JSON text [1,2].
		HMACAuthenticator.SignData(data, "secret");
		// Sorted keys (case-insensitive), values escaped PHP-style with upper-case hex, secret appended.
		string query = "A=1&b=x+y%2A%28%7E%29&list=%5B1%2C2%5D" + "secret";
		// HMAC-SHA1 keyed with the secret over the query with the secret appended, then Base64.
		string expected = Convert.ToBase64String(new HMACSHA1(Encoding.ASCII.GetBytes("secret")).ComputeHash(Encoding.ASCII.GetBytes(query)));
		Assert.Equal(expected, data["signature"]);
	}

	[Fact]
	public void AddLoggerKeepsOneLoggerOfAType()
	{
		TestSupport.FreshEngine();
		Mentor.Instance.Setup(Config(true), new TestUser());
		// Setup with debug on already added a DebugLogger, so a second add warns, and an event is
		// still printed only once.
		List<string> warned = TestSupport.CaptureLog(() => Mentor.Instance.AddLogger<DebugLogger>());
		Assert.Contains("Please only add one logger of a specific type.", warned);
		Assert.Single(TestSupport.CaptureLog(() => Mentor.Instance.SendEvent(new ActionEvent("once"))));
		Mentor.Instance.RemoveLogger<DebugLogger>();
		// Removing the DebugLogger turns canSendEvents off.
		Assert.False(Mentor.Instance.canSendEvents);
	}

	[Fact]
	public void SendEventBeforeSetupLogsAndSendsNothing()
	{
		TestSupport.FreshEngine();
		// An instance made through the non-public constructor has never been set up, unlike the
		// shared Instance.
		var fresh = (Mentor)Activator.CreateInstance(typeof(Mentor), true);
		List<string> lines = TestSupport.CaptureLog(() => fresh.SendEvent(new ActionEvent("early")));
		// The setup reminder is the only line logged, so no event is printed.
		Assert.Equal(new[] { "You must call Mentor.Instance.Setup() before attempting to send events." }, lines);
	}
}
