using UnityEngine;
using System.Collections;
using SoltaVex.Mentor;

public class MentorUser : IMentorUserData 
{
    public double level = 0;

	public Hashtable GetUserStats()
	{
		Hashtable ht = new Hashtable();
		ht.Add ("id", SystemInfo.deviceUniqueIdentifier);
		ht.Add ("level", level);
		ht.Add ("experience", 0);
		ht.Add ("device_model", SystemInfo.deviceModel);
		ht.Add ("device_os", SystemInfo.operatingSystem);
		
		return ht;
	}
}
