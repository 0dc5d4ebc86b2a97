using UnityEngine;

/// <summary>
/// Where the current stage stands in its region: its 1-based place out of the region's stages.
/// </summary>
public class UIRegionProgress : MonoBehaviour {
	public UIProgressBar bar;
	public UILabel progressLabel;

	public void InitProgress() {
		Stage stage = StageManager.instance.currStage;
		int count = stage.region.stageCount;
		int ordinal = (stage.stageOrder - stage.region.startStageOrder) % count + 1;
		if (bar != null) bar.value = (float)ordinal / count;
		if (progressLabel != null) progressLabel.text = ordinal + " / " + count;
	}
}
