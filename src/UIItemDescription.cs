/*
 * Tooltip that shows an item's name and description. On Start it flips to a top-right pivot when
 * it is on the right side of the world origin, and moves both labels 380 units left. It destroys
 * itself on the first frame with any touch or key press.
 */
using UnityEngine;

public class UIItemDescription : UIHoverObject
{
	public Item item
	{
		set
		{
			itemName.text = value.name;
			itemDesc.text = value.description;
		}
	}

	public UILabel itemName = null;
	public UILabel itemDesc = null;
	public UISprite bgSprite = null;

	private void Start()
	{
		Transform bgTrans = this.bgSprite.transform;
		Vector3 worldPos = bgTrans.position;
		// A world x above 0.1 counts as the right side.
		if (worldPos.x > 0.1f)
		{
			this.bgSprite.pivot = UIWidget.Pivot.TopRight;
			this.itemName.transform.localPosition += Vector3.left * 380f;
			this.itemDesc.transform.localPosition += Vector3.left * 380f;
		}
		// The saved world position is reapplied after the pivot change, so the background stays at
		// the point where it started.
		bgTrans.position = worldPos;
	}

	private void Update()
	{
		if (Input.touchCount > 0)
		{
			Destroy(this.gameObject);
			return;
		}
		else if (Input.anyKeyDown)
		{
			Destroy(this.gameObject);
			return;
		}
	}
}
