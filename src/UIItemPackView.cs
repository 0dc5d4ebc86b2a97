/*
 * Extends the item view to show either a single item or a package. In a package, one contained
 * item is multiplied by the package count. The item setter sends Package items to itemPack and all
 * others to the base view. A one-item package shows that item directly, and larger packages leave
 * it empty until SelectItem is called with an entry from GetItemList. While a package is set, Use,
 * UpdateHaveCount and SetCount use item.currCount × itemPack.currCount as the amount, and Assemble
 * builds an item with that count.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIItemPackView : UIItemView
{
	ItemPack _pack = null;

	bool isItemPack = false;

	public UILabel packNameLabel = null;
	public UILabel packCommentLabel = null;
	
	public override Item item
	{
		get { return base.item; }
		set
		{
			// Null clears the package labels and the shown item through the itemPack setter, then
			// through base.item.
			if (value == null)
			{
				isItemPack = false;
				itemPack = null;
				base.item = value;
			}
			else if (value.itemType == ItemType.Package)
			{
				isItemPack = true;
				itemPack = value as ItemPack;
			}
			else
			{
				isItemPack = false;
				itemPack = null;
				base.item = value;
				if (packNameLabel != null)
				{
					// Read after base.item is set, so this is the item just assigned.
					packNameLabel.text = item.name;
				}
			}
		}
	}

	public ItemPack itemPack
	{
		get { return _pack; }
		set
		{
			_pack = value;

			if (value == null)
			{
				if (packNameLabel != null)
				{
					packNameLabel.text = string.Empty;
				}
				if (packCommentLabel != null)
				{
					packCommentLabel.text = string.Empty;
				}
				base.item = null;
			}
			else
			{
				if (packNameLabel != null)
				{
					packNameLabel.text = value.name;
				}
				if (packCommentLabel != null)
				{
					packCommentLabel.text = value.comment;
				}
				// One contained item is shown at once; otherwise nothing is shown until
				// SelectItem.
				if (value.itemList.Count == 1)
				{
					base.item = value.itemList[0];
				}
				else
				{
					base.item = null;
				}
			}
		}
	}

	public void SelectItem(Item select)
	{
		base.item = select;
	}

	public List<Item> GetItemList()
	{
		if (isItemPack)
		{
			return itemPack.itemList;
		}
		return new List<Item>();
	}

	public override void Use()
	{
		if (!isItemPack)
		{
			base.Use();
		}
		else
		{
			// With item.currCount 2 and a package count of 3, 6 owned items are needed, and 6 are
			// spent.
			if (useMode && haveCount >= item.currCount * itemPack.currCount)
			{
				haveCount = ItemManager.instance.UseItem(item.itemType, item.typeKey, item.currCount * itemPack.currCount);
				UpdateHaveCount();
			}
		}
	}

	public override Item Assemble()
	{
		if (!isItemPack)
		{
			return base.Assemble();
		}
		Item assembled = null;
		if (item.itemType == ItemType.Coin)
		{
			CoinItem _item = item as CoinItem;
			assembled = new CoinItem(new Coin(_item.coin.rank), _item.elemType, item.currCount * itemPack.currCount);
		}
		else
		{
			assembled = Item.Create(item.itemNo, item.currCount * itemPack.currCount);
		}
		assembled.ApplyItem();
		return assembled;
	}

	protected override void UpdateHaveCount()
	{
		if (!isItemPack)
		{
			base.UpdateHaveCount();
		}
		else
		{
			if (haveCount < item.currCount * itemPack.currCount)
			{
				if (useLabel != null)
				{
					// With 4 owned and 6 needed, the text reads a red 4 followed by "/6", and the
					// view is marked unusable.
					useLabel.text = "[FF0000]" + haveCount + "[-]/" + item.currCount * itemPack.currCount;
				}
				isUsable = false;
			}
			else
			{
				if (useLabel != null)
				{
					useLabel.text = haveCount.ToString("F0") + "/" + item.currCount * itemPack.currCount;
				}
				isUsable = true;
			}
		}
	}

	public override void SetCount(int count)
	{
		if (isItemPack)
		{
			if (useMode)
			{
				itemPack.currCount = count;
				UpdateHaveCount();
			}
			else
			{
				itemPack.currCount = count;
				// Outside useMode the icon's count shows the total amount, so 2 × 3 shows "x6".
				itemObject.count = item.currCount * itemPack.currCount;
			}
		}
		else
		{
			base.SetCount(count);
		}
	}

	public override bool CheckUsable(int count)
	{
		if (isItemPack)
		{
			// Here count is a number of packages times item.currCount, so 3 packages of 2 against
			// 5 owned gives 6 > 5 and returns false.
			return (count * item.currCount <= haveCount);
		}
		else
		{
			return base.CheckUsable(count);
		}
	}
}
