using UnityEngine;

public class ClickedColored : MonoBehaviour {
	
	//The Color of the icon after it's been clickedd
	public Color clickedColor;
	
	//The Color of the icon before it's been clickedd
	public Color unclickedColor;
	
	void ColorSelectedIcons()
	{
		ClickedColored[] iconColor;
		// Every ClickedColored object needs children named Background (UISprite) and
		// Label_Background (UISlicedSprite).
		iconColor = GameObject.FindObjectsOfType(typeof(ClickedColored)) as ClickedColored[];
		
		//Set all the icons to their unclicked color.
		foreach (ClickedColored icon in iconColor)
		{
			if(icon.gameObject != this.gameObject)
			{
				// Other icons are reset with this icon's colours. Their label background keeps
				// clickedColor's tint with alpha 0.
				icon.gameObject.transform.FindChild("Background").GetComponent<UISprite>().color = unclickedColor;
				icon.gameObject.transform.FindChild("Label_Background").GetComponent<UISlicedSprite>().color = new Color(clickedColor.r, clickedColor.g, clickedColor.b, 0);
			}
			
		}
		
		//Get this icons background and label colors.
		Color myBackgroundColor = this.transform.FindChild("Background").GetComponent<UISprite>().color;
		Color mylabelBackGroundColor = this.transform.FindChild("Label_Background").GetComponent<UISlicedSprite>().color;
		//If this icons colors are different than the selected color.
		if(myBackgroundColor != clickedColor)
		{
			//Then set this icons color to selected color.
			myBackgroundColor = clickedColor;
		}
		else
		{
			//Otherwise set it to unselected color.
			myBackgroundColor = unclickedColor;
		}
		
		// An alpha of 0 marks a hidden label background, so clicking a selected icon deselects it.
		if(mylabelBackGroundColor.a == 0)
		{
            mylabelBackGroundColor = clickedColor;
		}
		else
		{
			mylabelBackGroundColor = new Color(clickedColor.r, clickedColor.g, clickedColor.b, 0);
		}

		this.transform.FindChild("Background").GetComponent<UISprite>().color = myBackgroundColor;
		this.transform.FindChild("Label_Background").GetComponent<UISlicedSprite>().color = mylabelBackGroundColor;
	}
}
