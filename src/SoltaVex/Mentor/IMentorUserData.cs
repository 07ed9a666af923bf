using System.Collections;

namespace SoltaVex.Mentor
{
	/// <summary>
	/// The game's player: its stats go with every event and must hold "id" and "level".
	/// </summary>
	public interface IMentorUserData
	{
		Hashtable GetUserStats();
	}
}
