// Stand-in for the PlayFab client SDK's models (PlayFab.ClientModels): the requests and results
// of the calls the game makes, with only the fields it sets or reads (public fields, as in the
// SDK). PlayFabClientAPI (PlayFabClientAPI.cs) answers them.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class LoginWithAndroidDeviceIDRequest
	{
		public string TitleId;
		public bool? CreateAccount;
		public string AndroidDeviceId;
	}

	public class LoginResult
	{
		public string PlayFabId;
		public bool NewlyCreated;
	}

	public class WriteClientPlayerEventRequest
	{
		public string EventName;
		public Dictionary<string, object> Body;
	}

	public class WriteEventResponse { }

	public class GetPlayerStatisticsRequest { }

	public class GetPlayerStatisticsResult
	{
		public List<StatisticValue> Statistics;
	}

	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	public class StatisticUpdate
	{
		public string StatisticName;
		public int Value;
	}

	public class UpdatePlayerStatisticsRequest
	{
		public List<StatisticUpdate> Statistics;
	}

	public class UpdatePlayerStatisticsResult { }

	public class GetUserDataRequest
	{
		public string PlayFabId;
		public List<string> Keys;
	}

	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	public class UpdateUserDataRequest
	{
		/// <summary>Keys to set; a null value deletes the key.</summary>
		public Dictionary<string, string> Data;
	}

	public class UpdateUserDataResult { }

	public class LinkCustomIDRequest
	{
		public string CustomId;
	}

	public class LinkCustomIDResult { }

	public class AddUserVirtualCurrencyRequest
	{
		public string VirtualCurrency;
		public int Amount;
	}

	public class SubtractUserVirtualCurrencyRequest
	{
		public string VirtualCurrency;
		public int Amount;
	}

	public class ModifyUserVirtualCurrencyResult { }

	public class GetTitleDataRequest { }

	public class GetTitleDataResult
	{
		public Dictionary<string, string> Data;
	}
}
