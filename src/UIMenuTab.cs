/*
 * Tab bar button: it shows or hides its optional new badge, and its button is disabled while it is
 * the selected tab.
 */
using UnityEngine;

public class UIMenuTab : UIBase
{
	public UIButton tabBtn;
	
	public GameObject newIcon;
	public MainMenu menu;

	public void SetNew(bool isNew)
	{
		if (newIcon != null)
			newIcon.SetActive(isNew);
	}

	public void SetSelection(bool select)
	{
		tabBtn.isEnabled = !select;
	}
}
