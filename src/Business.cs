using UnityEngine;

[System.Serializable]
public class Business  
{
	public string id;
	public string name;
	public int baseAmount;
	public int upgradeAmount;
	public double profitPerCycle;
	public double costPerCycle;
	public int nextBonusIndex = -1;
	public bool automatic = false;
	public bool discount = false;
	public bool analyst = false;
	public bool guano = false;
	public bool running = false;
	public double cooldownTime;
	public double currentTime;
	public double coeffecient;
	public int lastBonusAmount = 0;
	public int numCanAfford;
	public double costForNext;

	/**** Serialization ****/
	public string Serialize()
	{
		return id+";"+name+";"+
			baseAmount+";"+upgradeAmount+";"+
			profitPerCycle+";"+costPerCycle+";"+
			automatic+";"+discount+";"+analyst+";"+guano+";"+
			running+";"+cooldownTime+";"+currentTime+";"+coeffecient+";"+
			lastBonusAmount+";"+nextBonusIndex+";"+numCanAfford+";"+costForNext;
	}

	/**** Deserialization ****/
	public void Deserialize( string s)
	{
		string[] temp = s.Split(';');
		int i = 0;
		
			id = temp[i++];
			name = temp[i++];
			baseAmount = int.Parse(temp[i++]);
			upgradeAmount = int.Parse(temp[i++]);
			profitPerCycle = double.Parse(temp[i++]);
			costPerCycle = double.Parse(temp[i++]);
			automatic = bool.Parse(temp[i++]);
			discount = bool.Parse(temp[i++]);
			analyst = bool.Parse(temp[i++]);
			guano = bool.Parse(temp[i++]);
			
			
			running = bool.Parse(temp[i++]);
			cooldownTime = double.Parse(temp[i++]);
			currentTime = double.Parse(temp[i++]);
			coeffecient = double.Parse(temp[i++]);
			
			lastBonusAmount = int.Parse(temp[i++]);
			nextBonusIndex = int.Parse(temp[i++]);
			
			numCanAfford = int.Parse(temp[i++]);
			costForNext = double.Parse(temp[i++]);
		
	}
}
