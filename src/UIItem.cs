/*
 * Displays one item icon with optional name and count labels, a shadow and a tooltip collider, and
 * its property setters push values into the widgets. _count keeps the last count so useMode can
 * hide it and later show it again. SetSize scales the icon and count label, and OnToolTip opens
 * the item description at this position.
 */
using UnityEngine;

public class UIItem : MonoBehaviour
{
	#region field
	
	public Item item = null;
	
	private int _count = 0;

	public UILabel nameLabel = null;
	[SerializeField] private UILabel countLabel = null;

	[SerializeField] private GameObject shadow = null;
	[SerializeField] private new Collider2D collider = null;

	public UISprite image = null;
	public UISprite swapImage = null;

	public string countPrefix = "x";

	#endregion field

	#region property

	public string itemName
	{
		set
		{
			if (nameLabel != null)
			{
				nameLabel.text = value;
			}
		}
	}

	public int count
	{
		set
		{
			_count = value;

			if (countLabel != null)
			{
				// A count above 1 shows the prefix, so 3 gives "x3". A count below 1 is shown
				// bare, so 0 gives "0". Exactly 1 leaves the label blank.
				if (value > 1)
				{
					countLabel.text = countPrefix + _count.ToString("F0");
				}
				else if (value < 1)
				{
					countLabel.text = _count.ToString("F0");
				}
				else
				{
					countLabel.text = string.Empty;
				}
			}
		}
	}

	public bool enableTooltip
	{
		// Requires the serialized collider to be assigned.
		set { collider.enabled = value; }
	}

	public bool useMode
	{
		set
		{
			if (value)
			{
				if (countLabel != null)
					countLabel.text = string.Empty;
			}
			else
				count = _count;
		}
	}

	public string objectId
	{
		set
		{
			// The name goes to image while its GameObject is active, otherwise to swapImage.
			if (image.gameObject.activeSelf)
			{
				image.spriteName = value;
			}
			else
			{
				swapImage.spriteName = value;
			}
		}
	}

	public bool showName
	{
		set
		{
			if (nameLabel != null)
				nameLabel.gameObject.SetActive(value);
		}
	}

	public bool onShadow
	{
		set
		{
			if (shadow != null)
			{
				shadow.SetActive(value);
			}
		}
	}
	
	#endregion property

	#region method

	public void SetSize(float scale, float fontScale)
	{
		// Multiplies the current scale, so calls compound: scale 2 applied twice gives 4 times the
		// size.
		this.transform.localScale *= scale;

		if (countLabel != null)
		{
			countLabel.transform.localScale *= fontScale;
		}
	}

	public void OnToolTip()
	{
		UIManager.instance.OpenItemDescription(item, this.transform.position);
	}

	#endregion method
}
