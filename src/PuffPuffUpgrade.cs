using UnityEngine;

/// <summary>
/// Lacks the Serializable attribute, so ObjectCopier.Clone rejects this type.
/// </summary>
public class PuffPuffUpgrade  

{	
	public int businessIndex;
	public double price;
	public int addCommodities;
	public double profitMultiplier; //This is a multiplier not a percent
	public double pppEffectiveness; //Better cash purchase upgrade by this much Percentage
	public string name;
}
