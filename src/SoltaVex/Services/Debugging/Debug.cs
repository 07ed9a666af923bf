namespace SoltaVex.Services.Debugging
{
	/// <summary>
	/// The SDK's log: every line goes to the engine's log.
	/// </summary>
	public static class Debug
	{
		public static void Log(string message)
		{
			UnityEngine.Debug.Log(message);
		}
	}
}
