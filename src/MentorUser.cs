/*
 * Reports user stats as a table: device unique identifier, level, experience fixed at zero, device
 * model and operating system.
 */
using UnityEngine;
using System.Collections;
using SoltaVex.Mentor;

public class MentorUser : IMentorUserData 
{
    public double level = 0;

	public Hashtable GetUserStats()
	{
		Hashtable stats = new Hashtable();
		stats.Add ("id", SystemInfo.deviceUniqueIdentifier);
		stats.Add ("level", level);
		stats.Add ("experience", 0);
		stats.Add ("device_model", SystemInfo.deviceModel);
		stats.Add ("device_os", SystemInfo.operatingSystem);
		
		return stats;
	}
}
