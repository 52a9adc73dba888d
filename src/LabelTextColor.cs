using UnityEngine;

public class LabelTextColor : MonoBehaviour {
	
	//The Color of the icon after it's been clickedd
	public Color clickedColor;
	
	//The Color of the icon before it's been clickedd
	public Color unclickedColor;
	
	void SetLabelColorToSelectedFiles()
	{
		LabelTextColor[] labelColor;
		// Every LabelTextColor object needs a child named Label with a UILabel. Other labels are
		// reset using this object's unclicked colour.
		labelColor = GameObject.FindObjectsOfType(typeof(LabelTextColor)) as LabelTextColor[];
		
		//Set all the icons to their unclicked color.
		foreach (LabelTextColor labels in labelColor)
		{
			if(labels.gameObject != this.gameObject)
			{
				labels.gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = unclickedColor;
			}
			
		}
		
		//Get this files label color.
		Color myLabelColor = this.transform.FindChild("Label").GetComponent<UILabel>().color;
		
		//Toggle the label color between selected and unselected colors.
		if(myLabelColor != clickedColor)
		{
			myLabelColor = clickedColor;
		}
		else
		{
			myLabelColor = unclickedColor;
		}

		this.transform.FindChild("Label").GetComponent<UILabel>().color = myLabelColor;
	}
}
