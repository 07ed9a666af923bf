/*
 * Holds one business's saved state and converts it to and from a single semicolon-separated line
 * of eighteen fields. Serialize and Deserialize walk the fields in the same order, so a field
 * added, removed or moved in one must change identically in the other, or every later field is
 * read into the wrong slot.
 */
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
		// Each value uses its default string form, so bools appear as True or False, which
		// bool.Parse reads back; id and name must not contain a semicolon, or the split would
		// shift every later field.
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
		// Too few fields throws IndexOutOfRangeException and a bad number throws FormatException,
		// leaving fields set before the failure already changed; extra trailing fields are
		// ignored.
		string[] fields = s.Split(';');
		int i = 0;
		
			id = fields[i++];
			name = fields[i++];
			baseAmount = int.Parse(fields[i++]);
			upgradeAmount = int.Parse(fields[i++]);
			profitPerCycle = double.Parse(fields[i++]);
			costPerCycle = double.Parse(fields[i++]);
			automatic = bool.Parse(fields[i++]);
			discount = bool.Parse(fields[i++]);
			analyst = bool.Parse(fields[i++]);
			guano = bool.Parse(fields[i++]);
			
			
			running = bool.Parse(fields[i++]);
			cooldownTime = double.Parse(fields[i++]);
			currentTime = double.Parse(fields[i++]);
			coeffecient = double.Parse(fields[i++]);
			
			lastBonusAmount = int.Parse(fields[i++]);
			nextBonusIndex = int.Parse(fields[i++]);
			
			numCanAfford = int.Parse(fields[i++]);
			costForNext = double.Parse(fields[i++]);
		
	}
}
