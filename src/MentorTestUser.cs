using System.Collections;
using SoltaVex.Mentor;

// Provide Mentor's required IMentorUserData interface to provide user data to use in reporting
public class MentorTestUser : IMentorUserData
{
	public float level = 582.0f;
	public int experience = 15;
	
	public Hashtable GetUserStats()
	{
	    Hashtable stats = new Hashtable();
        
        // Using the device identifier keeps the id the same across runs on one device.
        stats.Add("id", UnityEngine.SystemInfo.deviceUniqueIdentifier);
        
		// The keys must stay distinct, because Hashtable.Add throws on a duplicate key.
		stats.Add("level", level);
		stats.Add("experience", experience);
		
        // Optionally report device model and OS
        // to isolate potential device specific issues
        stats.Add("device_model", UnityEngine.SystemInfo.deviceModel);
        stats.Add("device_os", UnityEngine.SystemInfo.operatingSystem);

        return stats;
    }
}
