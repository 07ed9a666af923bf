using UnityEngine;

/// <summary>
/// Lacks the Serializable attribute, so ObjectCopier.Clone throws for this type.
/// </summary>
public class CashUpgrade  
{
	public int businessIndex;	
	public double price;
	public double profitMultiplier; //This is a multiplier not a percent
	public double pppEffectiveness;
	public string name;
}
