using UnityEngine;

public class PopIconMenuBackgroundResize : MonoBehaviour {

	public GameObject buttons;
	public int margin = 25;

	/// <summary>
	/// Returns the widest label among active buttons; inactive buttons are skipped even if wider.
	/// </summary>
	UILabel MaxLabelSize() {
		//get child count pull buttons from grid.
		int numChild = buttons.transform.childCount;
		float maxLabelSize = 0f;
		// If no active button has a positive width, this fallback label is what gets returned.
		UILabel maxLabel = new UILabel();
		//Find max label width
		for(int i = 0; i < numChild; i++) {
			// Each button's first child must carry a UILabel.
			UILabel buttonLabel = buttons.transform.GetChild(i).transform.GetChild(0).gameObject.GetComponent<UILabel>();
			if(buttons.transform.GetChild(i).gameObject.activeSelf) {
			if(buttonLabel.localSize.x > maxLabelSize) {
				maxLabelSize = buttonLabel.localSize.x;
				maxLabel = buttonLabel;
			}
			}
		}
		return maxLabel;
	}

	/// <summary>
	/// Anchors every active button sprite to the widest label, padded by margin on both sides, then
	/// repositions the grid.
	/// </summary>
	public void ResizeAllButtons() {
		//Loop through all buttons, reset their left and right anchor based off of the new max label size.
		int numChild = buttons.transform.childCount;
		UILabel maxLabel = MaxLabelSize();
		for(int i = 0; i < numChild; i++) {
			Transform child = buttons.transform.GetChild(i);
			UISprite buttonSprite = child.GetComponent<UISprite>();
			if(child.gameObject.activeSelf) {
			buttonSprite.SetAnchor(maxLabel.gameObject.transform);
			// Top and bottom are unanchored so only the width follows the label.
			buttonSprite.topAnchor.target = null;
			buttonSprite.bottomAnchor.target = null;
			buttonSprite.leftAnchor.absolute = -margin;
			buttonSprite.rightAnchor.absolute = margin;
			}
		}
		// The grid is repositioned last, after widths change, so spacing uses the new sizes.
		ReposisitionAllButtons();
	}

	public void ReposisitionAllButtons() {
		buttons.GetComponent<UIGrid>().Reposition();
	}
}
