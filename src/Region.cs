/*
 * Describes a map region and keeps its initCount in PlayerPrefs under the region number followed
 * by Init.
 */
using UnityEngine;
using System.Collections.Generic;

public struct Region {
    public string regionNo;
	public string name;
	public string desc;
	public ElementType type;
	public int stageCount;
	public int difficulty;
	public int startStageOrder;
	public List<string> stages;

	public Region(string rNo) {
		regionNo = rNo;
		name = string.Empty;
		desc = string.Empty;
		type = ElementType.Undefined;
		stageCount = 0;
		difficulty = 0;
		startStageOrder = 0;
		stages = new List<string>();
		_initCount = 0;
	}

	private int _initCount;
	public int initCount {
		get {
			// Values below 1 count as not loaded, so a zero count is read from PlayerPrefs again
			// on each access.
			if (_initCount < 1) {
				_initCount = PlayerPrefs.GetInt(regionNo+"Init", 0);
			}
			return _initCount;
		}
		set {
			_initCount = value;
			// Setting zero deletes the key instead of storing 0.
			if (_initCount == 0) {
				PlayerPrefs.DeleteKey(regionNo+"Init");
			}
			else {
				PlayerPrefs.SetInt(regionNo+"Init", _initCount);
			}
		}
	}
}
