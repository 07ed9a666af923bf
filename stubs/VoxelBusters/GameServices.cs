// Stand-in for VoxelBusters.NativePlugins' game services (Game Center / Google Play Games):
// GameServices, LocalUser, User, Leaderboard, Score, Achievement, AchievementDescription and the
// leaderboard enums. Sign-in succeeds; scores and achievement progress are recorded, printed,
// and read back by the load calls. Every answer comes on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eLeaderboardTimeScope
	{
		TODAY
	}

	public enum eLeaderboardPageDirection
	{
	}

	public class GameServices
	{
		internal const string NotSignedIn = "The local user is not authenticated.";

		private readonly LocalUser localUser = new LocalUser();
		// Per leaderboard, the local user's best score; per achievement, its progress.
		internal readonly Dictionary<string, Score> bestScores = new Dictionary<string, Score>();
		private readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

		public LocalUser LocalUser { get { return localUser; } }

		/// <summary>
		/// Always true here; the real plugin can report false on a device or platform without the
		/// game service.
		/// </summary>
		public bool IsAvailable() { return true; }

		public void ReportScoreWithID(string _leaderboardID, long _score, Action<bool, string> _onCompletion)
		{
			Debug.Log("GameServices.ReportScore leaderboard=" + _leaderboardID + " score=" + _score);
			string error = localUser.IsAuthenticated ? null : NotSignedIn;
			if (error == null)
			{
				Score best;
				if (!bestScores.TryGetValue(_leaderboardID, out best) || _score > best.Value)
					bestScores[_leaderboardID] = new Score(_leaderboardID, localUser, _score);
			}
			NPCallbacks.Later(() => _onCompletion?.Invoke(error == null, error));
		}

		public void ReportProgressWithID(string _achievementID, double _percentageCompleted, Action<bool, string> _onCompletion)
		{
			Debug.Log("GameServices.ReportProgress achievement=" + _achievementID + " percent=" + _percentageCompleted);
			string error = localUser.IsAuthenticated ? null : NotSignedIn;
			if (error == null)
			{
				Achievement achievement = CreateAchievementWithGlobalID(_achievementID);
				achievement.PercentageCompleted = Math.Max(achievement.PercentageCompleted, _percentageCompleted);
				achievements[_achievementID] = achievement;
			}
			NPCallbacks.Later(() => _onCompletion?.Invoke(error == null, error));
		}

		/// <summary>
		/// Shows no interface: logs the local best score, or "none", and on a later frame reports
		/// completion with a null error.
		/// </summary>
		public void ShowLeaderboardUIWithID(string _leaderboardID, eLeaderboardTimeScope _timeScope, Action<string> _onCompletion)
		{
			Score best;
			bestScores.TryGetValue(_leaderboardID, out best);
			Debug.Log("GameServices.ShowLeaderboardUI leaderboard=" + _leaderboardID + " timeScope=" + _timeScope
				+ " best=" + (best == null ? "none" : best.Value.ToString()));
			NPCallbacks.Later(() => _onCompletion?.Invoke(null));
		}

		public void ShowAchievementsUI(Action<string> _onCompletion)
		{
			Debug.Log("GameServices.ShowAchievementsUI achievements="
				+ string.Join(",", achievements.Values.Select(a => a.GlobalID + ":" + a.PercentageCompleted)));
			NPCallbacks.Later(() => _onCompletion?.Invoke(null));
		}

		/// <summary>
		/// Only the local user's id is known; any other id is named in the error while the users
		/// found are still returned.
		/// </summary>
		public void LoadUsers(string[] _userIDs, Action<User[], string> _onCompletion)
		{
			string[] ids = _userIDs ?? new string[0];
			User[] users = ids.Where(id => id == localUser.Identifier).Select(id => (User)localUser).ToArray();
			string[] missing = ids.Where(id => id != localUser.Identifier).ToArray();
			string error = missing.Length == 0 ? null : "No user with id: " + string.Join(",", missing);
			NPCallbacks.Later(() => _onCompletion?.Invoke(users, error));
		}

		public Leaderboard CreateLeaderboardWithGlobalID(string _leaderboardID)
		{
			return new Leaderboard(this, _leaderboardID);
		}

		public Achievement CreateAchievementWithGlobalID(string _achievementID)
		{
			Achievement known;
			if (_achievementID != null && achievements.TryGetValue(_achievementID, out known)) return known;
			return new Achievement(_achievementID);
		}

		public void LoadAchievementDescriptions(Action<AchievementDescription[], string> _onCompletion)
		{
			AchievementDescription[] descriptions = (NPSettings.GameServicesSettings.AchievementIDCollection ?? new IDContainer[0])
				.Select(c => new AchievementDescription(c.GlobalID)).ToArray();
			NPCallbacks.Later(() => _onCompletion?.Invoke(descriptions, null));
		}

		public void LoadAchievements(Action<Achievement[], string> _onCompletion)
		{
			bool signedIn = localUser.IsAuthenticated;
			Achievement[] loaded = signedIn ? achievements.Values.ToArray() : null;
			NPCallbacks.Later(() => _onCompletion?.Invoke(loaded, signedIn ? null : NotSignedIn));
		}

		internal string CheckSignedIn() { return localUser.IsAuthenticated ? null : NotSignedIn; }
	}

	public class User
	{
		public string Identifier { get; protected set; }
		public string Name { get; protected set; }

		public override string ToString()
		{
			return string.Format("User: id={0} name={1}", Identifier, Name);
		}
	}

	public class LocalUser : User
	{
		public bool IsAuthenticated { get; private set; }

		internal LocalUser()
		{
			Identifier = SystemInfo.deviceUniqueIdentifier;
			Name = "Local Player";
		}

		public void Authenticate(Action<bool, string> _onCompletion)
		{
			Debug.Log("GameServices.Authenticate user=" + Identifier);
			NPCallbacks.Later(() =>
			{
				IsAuthenticated = true;
				_onCompletion?.Invoke(true, null);
			});
		}

		public void SignOut(Action<bool, string> _onCompletion)
		{
			Debug.Log("GameServices.SignOut user=" + Identifier);
			NPCallbacks.Later(() =>
			{
				IsAuthenticated = false;
				_onCompletion?.Invoke(true, null);
			});
		}

		/// <summary>
		/// When signed in the friend list is always empty here, since no other players exist.
		/// </summary>
		public void LoadFriends(Action<User[], string> _onCompletion)
		{
			bool signedIn = IsAuthenticated;
			NPCallbacks.Later(() => _onCompletion?.Invoke(signedIn ? new User[0] : null, signedIn ? null : GameServices.NotSignedIn));
		}

		public override string ToString()
		{
			return base.ToString() + " authenticated=" + IsAuthenticated;
		}
	}

	public class Leaderboard
	{
		public delegate void LoadScoreCompletion(Score[] _scores, Score _localUserScore, string _error);

		private readonly GameServices services;

		public string GlobalID { get; private set; }
		public int MaxResults { get; set; }

		internal Leaderboard(GameServices services, string globalID)
		{
			this.services = services;
			GlobalID = globalID;
			MaxResults = 25;
		}

		// Only the local user plays here: a page holds at most the local user's best score.
		public void LoadTopScores(LoadScoreCompletion _onCompletion) { Load(true, _onCompletion); }
		public void LoadPlayerCenteredScores(LoadScoreCompletion _onCompletion) { Load(true, _onCompletion); }
		public void LoadMoreScores(eLeaderboardPageDirection _pageDirection, LoadScoreCompletion _onCompletion) { Load(false, _onCompletion); }

		private void Load(bool firstPage, LoadScoreCompletion onCompletion)
		{
			string error = services.CheckSignedIn();
			Score best;
			services.bestScores.TryGetValue(GlobalID ?? "", out best);
			Score[] page = error != null ? null : firstPage && best != null && MaxResults > 0 ? new[] { best } : new Score[0];
			NPCallbacks.Later(() => onCompletion?.Invoke(page, error == null ? best : null, error));
		}
	}

	public class Score
	{
		public string LeaderboardGlobalID { get; private set; }
		public User User { get; private set; }
		public long Value { get; private set; }
		public int Rank { get; private set; }

		internal Score(string leaderboardGlobalID, User user, long value)
		{
			LeaderboardGlobalID = leaderboardGlobalID;
			User = user;
			Value = value;
			// Every score is rank 1 here, as the local user is the only player, unlike a real
			// leaderboard that ranks among all players.
			Rank = 1;
		}

		public override string ToString()
		{
			return string.Format("Score: leaderboard={0} user={1} value={2} rank={3}", LeaderboardGlobalID, User == null ? "" : User.Identifier, Value, Rank);
		}
	}

	public class Achievement
	{
		public string GlobalID { get; private set; }
		public double PercentageCompleted { get; internal set; }
		public bool IsCompleted { get { return PercentageCompleted >= 100; } }

		internal Achievement(string globalID) { GlobalID = globalID; }

		public override string ToString()
		{
			return string.Format("Achievement: id={0} percent={1} completed={2}", GlobalID, PercentageCompleted, IsCompleted);
		}
	}

	public class AchievementDescription
	{
		public string GlobalID { get; private set; }

		internal AchievementDescription(string globalID) { GlobalID = globalID; }

		public override string ToString()
		{
			return "AchievementDescription: id=" + GlobalID;
		}
	}
}
