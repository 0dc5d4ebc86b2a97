/// <summary>
/// A unit's life gauge, showing the unit's battle level beside it.
/// </summary>
public class UIHealthBar : UIGaugeBar {
	public UIUnit linkedUnit;
	public UILabel levelLabel;

	private int _level;
	public int level {
		get { return _level; }
		set {
			_level = value;
			if (levelLabel != null) levelLabel.text = value.ToString();
		}
	}
}
