using UnityEngine;

public class UIInfiniteHealthBar : UIHealthBar
{
	public UISprite foreground;
	public UISprite background;

	public int firstColorIdx;
	public float divValue = 10000;

	int currColorIdx = -1;
	/// <summary>
	/// Six colours cycled in order; each full life's worth of damage moves the bar one step along
	/// this list.
	/// </summary>
	Color[] colorRotations= {new Color32(255, 25, 25, 255)
		, new Color32 (255, 255, 25, 255)
		, new Color32 (25, 255, 25, 255)
		, new Color32 (25, 255, 255, 255)
		, new Color32 (25, 25, 255, 255)
		, new Color32 (255, 25, 255, 255)
	};
	
	Color currColor
	{
		get
		{
			if (currColorIdx >= colorRotations.Length)
				currColorIdx = 0;
			
			return colorRotations[currColorIdx];
		}
	}
	
	/// <summary>
	/// Colour one step after the current one, wrapping from the last entry back to the first.
	/// </summary>
	Color nextColor 
	{
		get
		{
			var tempIdx = currColorIdx + 1;
			
			if (tempIdx >= colorRotations.Length)
				tempIdx = 0;
			
			return colorRotations[tempIdx];
		}
	}

	public override void Show ()
	{
		if (currValue == maxValue && removeIfFull == true)
			gameObject.SetActive(false);
		else if (currValue == 0 && removeIfEmpty == true)
			gameObject.SetActive(false);
		else if (!gameObject.activeSelf )
			gameObject.SetActive(true);

		var tempIdx = firstColorIdx;
		// Example: totalDamage 2500, maxLife 1000, firstColorIdx 0 gives (int)2.5 % 6 = 2.
		if (linkedUnit != null)			
			tempIdx = (int) (linkedUnit.totalDamage / 
			            linkedUnit.maxLife + firstColorIdx) 
					 % colorRotations.Length;

		// Colours are reassigned only when the index changes.
		if (tempIdx != currColorIdx)
		{
			currColorIdx = tempIdx;
			SetBarColor();
		}
		
		bar.value = currValue / maxValue;
	}

	void SetBarColor()
	{
		// Foreground shows the current colour over a background in the next one, so draining the
		// bar reveals the colour that follows.
		foreground.color = currColor;
		background.color = nextColor;
	}
}
