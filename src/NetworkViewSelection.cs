/*
 * Tracks which network icon's selection object is shown. SetActive hides the previous selection
 * object and restores that icon's normal sprite. It then shows the new one and switches its icon
 * to a Hover sprite. Each selection object must be a child of a GameObject carrying
 * NetworkViewIconInfo.
 */
using UnityEngine;

public class NetworkViewSelection : MonoBehaviour {

	
		public GameObject currentSelection;
		private GameObject activatedSelection;
		public NetworkViewIconInfo currentNode;
		private GameObject previousSelection;

		public void SetActive (GameObject selection){
				// previousNode gets a value only when a selection was shown before, and the check
				// below relies on the same condition.
				NetworkViewIconInfo previousNode = null;
				
				
				if (previousSelection != null) {
						previousNode = previousSelection.transform.parent.
				    		GetComponent<NetworkViewIconInfo> ();
				}
				
				if (previousSelection != null) {
						// Domain and Firewall icons keep whatever sprite they have; every other
						// type, PCHomenode included, goes back to the sprite named after its type.
						if (previousNode.type != NetWorkViewTypeIcons.Domain &&
								previousNode.type != NetWorkViewTypeIcons.Firewall) {
								
								previousNode.buttonSprite.spriteName = previousNode.type.ToString ();
								previousNode.GetComponent<UIButton> ().normalSprite = previousNode.type.ToString ();
						}
						previousSelection.SetActive (false);
				}
				
				activatedSelection = selection;
				currentNode = activatedSelection.transform.parent.
						GetComponent<NetworkViewIconInfo> ();


				



				// PCHomenode is left out here, so the home node never gets a Hover sprite, while
				// the restore step above still resets it.
				if (currentNode.type != NetWorkViewTypeIcons.Domain &&
						currentNode.type != NetWorkViewTypeIcons.Firewall
						&& currentNode.type != NetWorkViewTypeIcons.PCHomenode) {
						currentNode.GetComponent<UIButton> ().normalSprite = 
								currentNode.type.ToString () + "Hover";
						currentNode.buttonSprite.spriteName = 
								currentNode.type + "Hover";

				}
				
				activatedSelection.SetActive (true);
				currentSelection = activatedSelection;
				// Remembered so the next call can hide this object and undo its Hover sprite.
				previousSelection = activatedSelection;
		}
}
