using System.Collections.Generic;

/// <summary>
/// One wave of a stage: the time it comes and the units of each of the three lines.
/// </summary>
public struct StageFrame {
	public float frameTime;
	public List<string> firstLineUnitIds;
	public List<string> secondLineUnitIds;
	public List<string> thirdLineUnitIds;
}
