using UnityEngine;

public class UIChest : UIItem
{
	#region field

	[SerializeField] private UISprite chestImg = null;
	[SerializeField] private GameObject lightImg = null;
	[SerializeField] private UISprite typeImg = null;
	[SerializeField] private string[] typeSpriteName = null;
	[SerializeField] private GameObject chestEffect = null;

	public bool isBroken = false;

	#endregion field

	#region property

	/// <summary>
	/// ElementType.None shows the empty sprite; every other type selects typeSpriteName[type - 1], so
	/// the array must hold one entry per non-None type in enum order.
	/// </summary>
	public Chest chest
	{
		set
		{
			this.item = value;

			if (typeImg != null)
			{
				if (value.type != ElementType.None)
				{
					typeImg.spriteName = typeSpriteName[(int)value.type - 1];
				}
				else
				{
					typeImg.spriteName = "common_Empty_Image";
				}
			}

			if (nameLabel != null)
			{
				nameLabel.text = value.name;
			}

			this.count = value.currCount;
		}
	}

	#endregion property

	#region method

	/// <summary>
	/// Guarded by isBroken so the "_break" suffix is appended only once.
	/// </summary>
	public void Break()
	{
		if (!isBroken)
		{
			chestImg.spriteName += "_break";
			if (chestEffect != null)
				chestEffect.SetActive(false);
			lightImg.SetActive(true);
			isBroken = true;
		}
	}

	#endregion method
}
