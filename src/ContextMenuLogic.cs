/*
 * Opens and closes a single shared context popup for a clicked network node. ShowPopupMenu records
 * the node on NetworkViewLogic, lets the node build and sync its menu, resizes the buttons and
 * then places the popup under the node.
 */
using UnityEngine;

public class ContextMenuLogic : MonoBehaviour {
	public GameObject contextPopupMenu;
	private bool popupEnabled = false;

    public float yOffset = 70;
	
	public void ShowPopupMenu(NetworkViewIconInfo node)
    {
        GameObject clickedNode = node.gameObject;
        contextPopupMenu.SetActive(true);
        GetComponent<NetworkViewLogic>().ClickedIcon = node;
        node.CreatePopupMenu();
        
        node.SynchroniseWithInteractableObject();
        contextPopupMenu.GetComponent<PopIconMenuBackgroundResize>().ResizeAllButtons();

        contextPopupMenu.transform.position = new Vector3(clickedNode.transform.position.x, clickedNode.transform.position.y, clickedNode.transform.position.z);
        // Overrides the world position set above. For a node at local (100, 50, 0) with yOffset
        // 70, the popup lands at (100, -20, -5).
        contextPopupMenu.transform.localPosition = new Vector3(clickedNode.transform.localPosition.x, clickedNode.transform.localPosition.y -yOffset, clickedNode.transform.localPosition.z-5f);
    }
	
	
	
	/// <summary>
	/// The node argument is not used, and the collider is reset after hiding.
	/// </summary>
	public void HidePopupMenu(NetworkViewIconInfo node)
	{
		contextPopupMenu.SetActive(false);
        FindNetworkViewHelper.ResetNetworkViewCollider ();

    }
    
}
