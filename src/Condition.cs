/*
 * Plain data record for a unit condition; string fields default to empty and level to 1.
 */
using UnityEngine;

public class Condition {
	public string condNo = string.Empty;
	public int level = 1;
	public string name = string.Empty;
	public string description = string.Empty;
	public string objectId = string.Empty;
	public UnitCondition condType;
	public int minLevel;
	public float value;
	public float duration;
	public Condition() : base() {
		
	}
}
