// Stand-in for VoxelBusters.NativePlugins' NPSettings: the plugin's settings, which in Unity are
// an asset edited in the editor. Here the host (example/ or a test) fills them before the game
// scene loads: the billing products, the leaderboard and achievement ids, rate-my-app.
namespace VoxelBusters.NativePlugins
{
	public static class NPSettings
	{
		private static readonly BillingSettings billing = new BillingSettings();
		private static readonly GameServicesSettings gameServices = new GameServicesSettings();
		private static readonly UtilitySettings utility = new UtilitySettings();

		public static BillingSettings Billing { get { return billing; } }
		public static GameServicesSettings GameServicesSettings { get { return gameServices; } }
		public static UtilitySettings Utility { get { return utility; } }
	}

	public class BillingSettings
	{
		/// <summary>The products the store sells, in the order the game indexes them.</summary>
		public BillingProduct[] Products = new BillingProduct[0];
	}

	public class GameServicesSettings
	{
		public IDContainer[] LeaderboardIDCollection = new IDContainer[0];
		public IDContainer[] AchievementIDCollection = new IDContainer[0];
	}

	public class UtilitySettings
	{
		public readonly RateMyAppSettings RateMyApp = new RateMyAppSettings();
	}

	public class RateMyAppSettings
	{
		public bool IsEnabled = true;
	}

	/// <summary>A leaderboard's or achievement's id, the same on every platform.</summary>
	public class IDContainer
	{
		public string GlobalID;

		public IDContainer() { }
	}
}
