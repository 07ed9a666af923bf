/*
 * Checks game helpers and bundled libraries directly, without playing a game: number and time
 * text, local save loading, deep cloning, SimpleJSON arrays and LitJson property writing. Expected
 * number text uses dot decimals and comma grouping. One test switches CurrentCulture to de-DE to
 * check that the short number follows it. The save test calls TestSupport.FreshEngine first so the
 * persistent data folder holds no save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LitJson;
using LitJson.Extensions;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class GameRulesTests : InvariantCultureTests
{
	// NumberUtils

	[Fact]
	public void LargeNumbersShowThreeDecimalsAndTheSuffixName()
	{
		// 1,500,000 is 1.5 Million and keeps three decimals with a trailing zero, while an exact
		// 2,000,000 drops its decimals entirely.
		Assert.Equal("1.500 Million", NumberUtils.GetNumberString(1500000));
		Assert.Equal("2 Million", NumberUtils.GetNumberString(2000000));
	}

	[Fact]
	public void PrefixOnlyAndSuffixOnlySplitTheNumberForTwoLabels()
	{
		// With the third argument true only the number part is returned, rounded to two decimals
		// (1.234567 million gives 1.23). With the second argument true only the suffix name is
		// returned.
		Assert.Equal("1.23", NumberUtils.GetNumberString(1234567, false, true));
		Assert.Equal("Million", NumberUtils.GetNumberString(1234567, true));
		// The number part follows CurrentCulture, so de-DE gives a comma decimal.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Assert.Equal("1,23", NumberUtils.GetNumberString(1234567, false, true));
	}

	[Fact]
	public void BelowTheThresholdTheNumberIsPrintedInFullAndHasNoSuffix()
	{
		// 999,999.6 is below one million, so it prints in full with grouping and two decimals, and
		// its suffix-only form is empty. The fourth argument lowers the threshold, so 1500 becomes
		// 1.500 Thousand.
		Assert.Equal("999,999.60", NumberUtils.GetNumberString(999999.6));
		Assert.Equal("", NumberUtils.GetNumberString(999999.6, true));
		Assert.Equal("1.500 Thousand", NumberUtils.GetNumberString(1500, false, false, 1000));
	}

	[Fact]
	public void NumbersPast10To144GetTheSuffixForTheirPower()
	{
		// Infinity still gets a suffix: the expected text equals double.MaxValue, 1.79769e308,
		// shown as 179.769 times 10^306.
		Assert.Equal("179.769 Uncentillion", NumberUtils.GetNumberString(double.PositiveInfinity));
	}

	[Fact]
	public void BigNumbersShowTheirFifteenSignificantDigits()
	{
		// Exact powers of ten print as whole numbers with no decimals.
		Assert.Equal("1 Decillion", NumberUtils.GetNumberString(1e33));
		Assert.Equal("3 Undecillion", NumberUtils.GetNumberString(3e36));
	}

	[Fact]
	public void TimeFormatShowsDaysOnlyWhenAsked()
	{
		// 90061 seconds is 1 day, 1 hour, 1 minute and 1 second. Without the flag the day is left
		// out rather than folded into the hours, so the text is not 25:01:01.
		Assert.Equal("01:01:01", NumberUtils.TimeFormat(90061));
		Assert.Equal("01d:01:01:01", NumberUtils.TimeFormat(90061, true));
	}

	// PersistancePays

	[Fact]
	public void MissingEmptyOrCorruptSaveFilesLoadAsNullAndTheNextSaveWrites()
	{
		TestSupport.FreshEngine();
		GameState game = null;
		List<string> log = TestSupport.CaptureLog(() => game = PersistancePays.Load());

		Assert.Null(game);
		Assert.Contains("savedGames not found.", log);
		// The platform items load also returns null when its file is missing.
		Assert.Null(PersistancePays.LoadPlatformUtils());

		string save = Path.Combine(Application.persistentDataPath, "savedGames.gd");
		// An empty file and three arbitrary bytes both fail to read back and load as null. The
		// Save after each overwrites the file with a readable game.
		foreach (byte[] bytes in new[] { new byte[0], new byte[] { 1, 2, 3 } })
		{
			File.WriteAllBytes(save, bytes);
			Assert.Null(PersistancePays.Load());
			PersistancePays.Save(new GameState { gems = 5 });
			// TurnToDict gives field values as strings, hence "5".
			Assert.Equal("5", PersistancePays.Load().TurnToDict()["gems"]);
		}
	}

	// ObjectCopier

	private class NotSerializable { }

	[Fact]
	public void CloneIsAnIndependentCopy()
	{
		var original = new GameState { gems = 1 };
		original.businesses[0] = new Business { name = "Seed" };
		// Changing a value field and an object inside an array of the copy must leave the original
		// untouched, so the copy is deep.
		GameState copy = ObjectCopier.Clone(original);
		copy.gems = 2;
		copy.businesses[0].name = "Lamp";

		Assert.Equal(1, original.gems);
		Assert.Equal("Seed", original.businesses[0].name);
		Assert.Throws<ArgumentException>(() => ObjectCopier.Clone(new NotSerializable()));
	}

	// SimpleJSON JSONArray

	[Fact]
	public void JsonArrayIndexersAddAndRemove()
	{
		JSONArray a = new JSONArray(), b = new JSONArray(), c = new JSONArray(), d = new JSONArray();
		var array = new JSONArray();
		// On an array, Add ignores the key and appends, so a sits at index 0.
		array.Add("ignored", a);
		// An index past the end appends, so b lands at 1 rather than 5. A string key also appends,
		// so c is at 2.
		array[5] = b;
		array["key"] = c;

		Assert.Same(b, array[1]);
		Assert.Same(c, array[2]);
		// Reading a missing index or any string key returns a JSONLazyCreator rather than null,
		// and the reads do not grow the array.
		Assert.IsType<JSONLazyCreator>(array[3]);
		Assert.IsType<JSONLazyCreator>(array["key"]);
		array[1] = d;
		Assert.Same(d, array[1]);
		// Remove by index returns the removed node and returns null for an out-of-range index.
		// Remove by node returns that node.
		Assert.Same(d, array.Remove(1));
		Assert.Null(array.Remove(7));
		Assert.Same(a, array.Remove(a));
		// Only c remains, seen both through Childs and through enumeration.
		Assert.Equal(new JSONNode[] { c }, array.Childs);
		Assert.Equal(new object[] { c }, array.Cast<object>());
	}

	[Fact]
	public void JsonArrayPrintsAndSerializesNestedArrays()
	{
		var inner = new JSONArray();
		inner.Add("", new JSONArray());
		var array = new JSONArray();
		array.Add("", new JSONArray());
		array.Add("", inner);

		// Empty arrays print as "[  ]". The prefix overload puts each element on its own line,
		// indented by the prefix plus three spaces per level.
		Assert.Equal("[ [  ], [ [  ] ] ]", array.ToString());
		Assert.Equal("[ \n-   [ \n-   ], \n-   [ \n-      [ \n-      ]\n-   ]\n-]", array.ToString("-"));
		var stream = new MemoryStream();
		array.Serialize(new BinaryWriter(stream));
		var reader = new BinaryReader(new MemoryStream(stream.ToArray()));
		var read = new List<int>();
		// The binary form reads back as pairs of a tag byte and an Int32 count: the outer array of
		// 2, an empty child, then a child holding one empty array.
		while (reader.BaseStream.Position < reader.BaseStream.Length) { read.Add(reader.ReadByte()); read.Add(reader.ReadInt32()); }
		Assert.Equal(new[] { (int)JSONBinaryTag.Array, 2, 1, 0, 1, 1, 1, 0 }, read);
	}

	// LitJson extensions

	[Fact]
	public void WritePropertyWritesNameAndValueOfEachType()
	{
		var w = new JsonWriter();
		w.WriteObjectStart();
		// A long above int range, an escaped quote, a bool and a double all come out compact, with
		// no spaces.
		w.WriteProperty("l", 5000000000L);
		w.WriteProperty("s", "a\"b");
		w.WriteProperty("b", true);
		w.WriteProperty("d", 2.5);
		w.WriteObjectEnd();

		Assert.Equal("{\"l\":5000000000,\"s\":\"a\\\"b\",\"b\":true,\"d\":2.5}", w.ToString());
	}
}
