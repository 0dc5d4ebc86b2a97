using UnityEngine;

/// <summary>
/// One face of a coin object: the unit's face, level, element, evolution and the buff it gives.
/// </summary>
public class UICoinSide : MonoBehaviour {
	public UISprite faceSprite;
	public UILabel levelLabel;
	public UISprite typeSprite;
	public UISprite buffSprite;
	public GameObject[] evolutionMarks;		// one shown per evolution level

	private string _unitFace;
	private bool _unitEnable = true;
	private int _level;
	private ElementType _type;
	private int _evolutionLevel;
	private string _buff;

	public string unitFace {
		get { return _unitFace; }
		set {
			_unitFace = value;
			if (faceSprite != null) faceSprite.spriteName = value;
		}
	}

	/// <summary>
	/// False hides the face, as for a unit not yet had (level 0).
	/// </summary>
	public bool unitEnable {
		get { return _unitEnable; }
		set {
			_unitEnable = value;
			if (faceSprite != null) faceSprite.enabled = value;
		}
	}

	public int level {
		get { return _level; }
		set {
			_level = value;
			if (levelLabel != null) levelLabel.text = value.ToString();
		}
	}

	public ElementType type {
		get { return _type; }
		set {
			_type = value;
			if (typeSprite != null) typeSprite.spriteName = Commons.GetElementTypeSpriteName(value);
		}
	}

	public int evolutionLevel {
		get { return _evolutionLevel; }
		set {
			_evolutionLevel = value;
			if (evolutionMarks != null)
				for (int i = 0; i < evolutionMarks.Length; i++)
					evolutionMarks[i].SetActive(i < value);
		}
	}

	public string buff {
		get { return _buff; }
		set {
			_buff = value;
			if (buffSprite != null) buffSprite.spriteName = value;
		}
	}
}
