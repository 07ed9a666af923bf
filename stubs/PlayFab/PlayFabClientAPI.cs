// Stand-in for the PlayFab client SDK (PlayFabClientAPI, PlayFabError): no service is reached.
// Logging in with an Android device id gives a PlayFab id derived from that id (the same id for
// the same device, run after run); user data, statistics and virtual currency are kept per
// player in one file, playfab-standin.json under Application.persistentDataPath, read and written
// with System.Text.Json at every call (a test may write it; a "TitleData" object in it answers
// GetTitleData). Each call is answered on a later frame by a coroutine of a hidden MonoBehaviour
// that survives scene loads; the session lives on that object, so a fresh engine (Engine.Reset)
// is a fresh app that must log in again. A call other than the login, made while not logged in,
// fails with NotAuthenticated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	/// <summary>
	/// Only the two codes this stub raises are defined here; the PlayFab SDK's enum has many more.
	/// </summary>
	public enum PlayFabErrorCode { InvalidParams, NotAuthenticated }

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public Dictionary<string, List<string>> ErrorDetails;
	}

	public static class PlayFabClientAPI
	{
		private const string FileName = "playfab-standin.json";

		private class Runner : MonoBehaviour
		{
			internal string playFabId;
		}

		private class Refused : Exception
		{
			internal readonly PlayFabErrorCode code;
			internal Refused(PlayFabErrorCode code, string message) : base(message) { this.code = code; }
		}

		// What the file holds.
		private class Store
		{
			public Dictionary<string, string> TitleData = new Dictionary<string, string>();
			public Dictionary<string, Player> Players = new Dictionary<string, Player>();
		}

		private class Player
		{
			public Dictionary<string, string> Data = new Dictionary<string, string>();
			public Dictionary<string, int> Statistics = new Dictionary<string, int>();
			public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
		}

		private static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		private static Runner runner;

		public static bool IsClientLoggedIn() { return runner != null && runner.playFabId != null; }

		public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(false, resultCallback, errorCallback, (store, session) =>
			{
				Require(request.AndroidDeviceId, "AndroidDeviceId");
				string id = IdFor(request.AndroidDeviceId);
				// CreateAccount and TitleId are ignored: an unknown device always gets a new
				// player, whereas the service answers AccountNotFound when CreateAccount is false.
				bool created = !store.Players.ContainsKey(id);
				if (created) store.Players[id] = new Player();
				runner.playFabId = id;
				return new LoginResult { PlayFabId = id, NewlyCreated = created };
			});
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(true, resultCallback, errorCallback, (store, session) =>
			{
				// Keys and PlayFabId are ignored, so every key of the logged-in player comes back;
				// the service filters by Keys and can read another player's data.
				var data = PlayerOf(store, session).Data
					.ToDictionary(pair => pair.Key, pair => new UserDataRecord { Value = pair.Value });
				return new GetUserDataResult { Data = data };
			});
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(true, resultCallback, errorCallback, (store, session) =>
			{
				Player player = PlayerOf(store, session);
				foreach (var pair in request.Data ?? new Dictionary<string, string>())
				{
					if (pair.Value == null) player.Data.Remove(pair.Key);
					else player.Data[pair.Key] = pair.Value;
				}
				return new UpdateUserDataResult();
			});
		}

		public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(true, resultCallback, errorCallback, (store, session) =>
			{
				var statistics = PlayerOf(store, session).Statistics
					.Select(pair => new StatisticValue { StatisticName = pair.Key, Value = pair.Value })
					.ToList();
				return new GetPlayerStatisticsResult { Statistics = statistics };
			});
		}

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(true, resultCallback, errorCallback, (store, session) =>
			{
				Player player = PlayerOf(store, session);
				// Each value simply replaces the stored one; the service combines it by the
				// statistic's aggregation method (Last, Sum, Min or Max).
				foreach (StatisticUpdate update in request.Statistics) player.Statistics[update.StatisticName] = update.Value;
				return new UpdatePlayerStatisticsResult();
			});
		}

		public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback)
		{
			// The event is dropped, not recorded.
			Call(true, resultCallback, errorCallback, (store, session) => new WriteEventResponse());
		}

		public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// CustomId is ignored and nothing is linked.
			Call(true, resultCallback, errorCallback, (store, session) => new LinkCustomIDResult());
		}

		public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(true, resultCallback, errorCallback, (store, session) => ChangeCurrency(PlayerOf(store, session), request.VirtualCurrency, request.Amount, 1));
		}

		// As the service does, the balance may go below zero.
		public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(true, resultCallback, errorCallback, (store, session) => ChangeCurrency(PlayerOf(store, session), request.VirtualCurrency, request.Amount, -1));
		}

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(true, resultCallback, errorCallback, (store, session) => new GetTitleDataResult { Data = new Dictionary<string, string>(store.TitleData) });
		}

		private static ModifyUserVirtualCurrencyResult ChangeCurrency(Player player, string currency, int amount, int sign)
		{
			// Any currency code is accepted here, whereas the service refuses codes the title does
			// not define.
			player.VirtualCurrency.TryGetValue(currency, out int before);
			int after = (int)Math.Clamp((long)before + sign * (long)amount, int.MinValue, int.MaxValue);
			player.VirtualCurrency[currency] = after;
			return new ModifyUserVirtualCurrencyResult();
		}

		// The call is checked against the session it was made in and answered on a later frame.
		private static void Call<T>(bool needsLogin, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<Store, string, T> answer)
		{
			Engine.Hidden(ref runner, "PlayFab").StartCoroutine(Answer(needsLogin ? runner.playFabId : null, needsLogin, resultCallback, errorCallback, answer));
		}

		private static IEnumerator Answer<T>(string session, bool needsLogin, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<Store, string, T> answer)
		{
			yield return null;
			T result = default(T);
			PlayFabError error = null;
			try
			{
				if (needsLogin && session == null) throw new Refused(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
				Store store = Load();
				result = answer(store, session);
				Save(store);
			}
			catch (Refused e)
			{
				error = new PlayFabError { Error = e.code, ErrorMessage = e.Message };
			}
			if (error != null) errorCallback?.Invoke(error);
			else resultCallback?.Invoke(result);
		}

		private static void Require(string value, string name)
		{
			if (string.IsNullOrEmpty(value)) throw new Refused(PlayFabErrorCode.InvalidParams, name + " is required");
		}

		private static string IdFor(string androidDeviceId)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(androidDeviceId));
			return Convert.ToHexString(hash, 0, 8);
		}

		private static Player PlayerOf(Store store, string id)
		{
			if (!store.Players.TryGetValue(id, out Player player)) store.Players[id] = player = new Player();
			return player;
		}

		private static string StorePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		private static Store Load()
		{
			return File.Exists(StorePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath), json) : new Store();
		}

		private static void Save(Store store)
		{
			File.WriteAllText(StorePath, JsonSerializer.Serialize(store, json));
		}
	}
}
