/*
 * Plain data describing an unlock, its goal, multipliers and state.
 */
using UnityEngine;

public class Unlocks  

{
	public int businessIndex;
	public int targetBusinessIndex;
	public int goal;
	public double profitMultiplier;
	public double speedMultiplier;
	public string name;
	public bool unlocked;
}
