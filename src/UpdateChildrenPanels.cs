using UnityEngine;
using System.Collections.Generic;

public class UpdateChildrenPanels : MonoBehaviour {

	
	/// <summary>
	/// This method is used to set depths to the the network view panels; it is called from the UIDraggablePanel
	/// attached to the Background Networkview BoundaryDraggableWindow gameobject, when any drag is called on it.
	/// </summary>
	/// <param name='depthPanelList'>
	/// Depth panel list.
	/// </param>
	public void SetPanelDepthOrder(List<UIPanel> depthPanelList) {

		// Depth equals list position, so earlier panels draw below later ones. IndexOf returns the
		// first match, so a duplicated panel gets its first index.
		foreach(UIPanel _uiPanel in depthPanelList) {
			
			_uiPanel.depth = depthPanelList.IndexOf(_uiPanel);
			
		}
		
	}
}
