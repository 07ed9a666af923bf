/*
 * Serializable set of values kept across sessions, such as badge levels, currency balances and
 * flags, stored and read whole by SavePlatformUtils and LoadPlatformUtils; the initializers set a
 * new instance's defaults, while a loaded one carries its saved values.
 */
using UnityEngine;

[System.Serializable]
public class PlatformUtilItems  
{
    public double videoBonusTimeLeft420 = 0;
    public string id1=string.Empty;
	public string id2=string.Empty;
	public string id3=string.Empty;
	public string id4=string.Empty;
	public string id5=string.Empty;
    public int badge420level = 0;
    public int badgeJamaicaLevel = 0;
    public int badgeLoveLevel = 0;
    public int badgeHorrorLevel = 0;
    public int badgeGOSLevel = 0;
	public double gems=0;
    public double gold = 0;
    public double guano = 0;
    
	public double goldPurchased420=0;
	public int savedMostRecentlyFromEvent=5;
    public double bongTimerCurrentTime=0;
    public bool bongTimerCooldown=false;
    public bool purchasedBefore = false;
    public bool weedSuit = false;
    public bool showedPrivacy = false;
}
