/*
 * Shows one item in a slot: it sets name and description labels, spawns a UIItem icon under this
 * transform, and in useMode compares the owned amount from ItemManager with the item's currCount.
 * Setting item destroys the previous icon. A null item, or one with an empty itemNo, clears the
 * slot. isUsable drives the look: full alpha when usable, 0.15 alpha and the disable image when
 * not. Use spends owned items and Assemble builds a new Item with the current count. Subclasses
 * override these to change the amount.
 */
using UnityEngine;

public class UIItemView : MonoBehaviour
{
	public Vector3 itemOffset = Vector3.zero;
	protected Item _item = null;

	public UILabel nameLabel = null;
	public UILabel descLabel = null;
	public UILabel useLabel = null;

	public float itemScale = 1f;
	public float fontScale = 1f;

	public bool showName = false;
	public bool showShadow = false;

	public UISprite activeImage = null;
	public GameObject disableImage = null;

	protected UIItem itemObject = null;

	protected int haveCount = 0;

	public bool useMode = true;

	private bool _enableTooltip = true;

	private bool _isUsable = false;

	public virtual Item item
	{
		get { return _item; }
		set
		{
			// A null item or an empty itemNo clears every label, destroys the icon and marks the
			// slot unusable, but still stores the value.
			if (value == null || string.IsNullOrEmpty(value.itemNo))
			{
				_item = value;

				if (nameLabel != null)
				{
					nameLabel.text = string.Empty;
				}

				if (descLabel != null)
				{
					descLabel.text = string.Empty;
				}

				if (useLabel != null)
				{
					useLabel.text = string.Empty;
				}

				if (itemObject != null)
				{
					Destroy(itemObject.gameObject);
				}

				isUsable = false;

				return;
			}

			isUsable = true;

			_item = value;

			if (itemObject != null)
			{
				Destroy(itemObject.gameObject);
			}
			
			if (nameLabel != null)
			{
				nameLabel.text = _item.name;
			}
			
			if (descLabel != null)
			{
				descLabel.text = _item.description;
			}
			
			// Show builds the new icon with this view's offset, parent and scales.
			itemObject = _item.Show(itemOffset, this.transform, itemScale, fontScale);

			if (itemObject != null)
			{
				itemObject.showName = showName;
				itemObject.onShadow = showShadow;
				// Passing useMode lets the icon hide its own count while the use label shows owned
				// versus needed.
				itemObject.useMode = useMode;

				if (useLabel != null)
				{
					if (useMode)
					{
						// The owned amount is refreshed only when a use label exists and useMode
						// is on.
						haveCount = ItemManager.instance.GetItem(_item.itemType, _item.typeKey).currCount;
						UpdateHaveCount();
					}
					else
					{
						useLabel.text = string.Empty;
					}
				}
			}
		}
	}

	public bool enableTooltip
	{
		set
		{
			_enableTooltip = value;
			// Passed on to the icon only if one exists at this moment.
			if (itemObject != null)
				itemObject.enableTooltip = value;
		}
	}

	public bool isUsable
	{
		get { return _isUsable; }
		set
		{
			_isUsable = value;
			if (_isUsable)
			{
				if (activeImage != null)
				{
					activeImage.alpha = 1f;
				}
				if (disableImage != null)
				{
					disableImage.SetActive(false);
				}
			}
			else
			{
				if (activeImage != null)
				{
					activeImage.alpha = 0.15f;
				}
				if (disableImage != null)
				{
					disableImage.SetActive(true);
				}
			}
		}
	}
	
	public GameObject rootObject;
	public void SetActive(bool active)
	{
		// rootObject defaults to this GameObject the first time it is needed.
		if (rootObject == null)
			rootObject = this.gameObject;
		rootObject.SetActive(active);
	}

	public bool isActive
	{
		get
		{
			if (rootObject == null)
				rootObject = this.gameObject;
			return rootObject.activeSelf;
		}
	}

	public virtual void Use()
	{
		// With 5 owned and currCount 3, 3 are spent, and haveCount becomes whatever UseItem
		// returns.
		if (useMode && haveCount >= item.currCount)
		{
			haveCount = ItemManager.instance.UseItem(item.itemType, item.typeKey, item.currCount);
			UpdateHaveCount();
		}
	}

	public virtual Item Assemble()
	{
		Item assembled = null;
		// Coin items are rebuilt from the coin rank and element type, and others from itemNo
		// through Item.Create. ApplyItem is then called on the result.
		if (item.itemType == ItemType.Coin)
		{
			CoinItem _item = item as CoinItem;
			assembled = new CoinItem(new Coin(_item.coin.rank), _item.elemType, item.currCount);
		}
		else
		{
			assembled = Item.Create(item.itemNo, item.currCount);
		}
		assembled.ApplyItem();
		return assembled;
	}

	protected virtual void UpdateHaveCount()
	{
		if (haveCount < _item.currCount)
		{
			if (useLabel != null)
			{
				// NGUI color markup shows the owned amount in red, so 2 owned of 5 reads a red 2
				// followed by "/5".
				useLabel.text = "[FF0000]" + haveCount + "[-]/" + _item.currCount;
			}
			isUsable = false;
		}
		else
		{
			if (useLabel != null)
			{
				useLabel.text = haveCount.ToString("F0") + "/" + _item.currCount;
			}
			isUsable = true;
		}
	}

	public virtual void SetCount(int count)
	{
		// Changes the required count on the item itself. Outside useMode the icon must exist,
		// because its count is updated directly.
		item.currCount = count;
		if (useMode)
		{
			UpdateHaveCount();
		}
		else
		{
			itemObject.count = item.currCount;
		}
	}

	public virtual bool CheckUsable(int count)
	{
		// Compares count directly with the owned amount.
		return (count <= haveCount);
	}
}
