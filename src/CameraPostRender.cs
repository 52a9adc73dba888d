/*
 * Redraws the network view's cracked connection lines after this camera renders each frame. It
 * takes the line list and the current thickness from the network view layout.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;

public class CameraPostRender : MonoBehaviour {

	public List<VectorLine> crackedlines;
	public float crackedWidth = 1.0f;

	private NetworkViewLayout layout;

	// Use this for initialization
	private void Start () {

		crackedlines = FindNetworkViewHelper.GetNetworkviewLayout().GetNetworkViewCrackedLine();
		layout = FindNetworkViewHelper.GetNetworkviewLayout();
	}
	
	public void RedrawNetworkLines() {

		// If Start found no lines, only the MC role fetches them again here. Other roles wait
		// until the list exists.
		if (crackedlines == null && GameInfo.gameRole == GameRole.MC) {
			crackedlines = FindNetworkViewHelper.GetNetworkviewLayout().GetNetworkViewCrackedLine();
		}
		
		if (MissionFlowManager.gameHasStarted && crackedlines != null) {

			for (int i=0; i<crackedlines.Count; i++) {

				// The thickness is read from the layout on every pass, so a change to it shows on
				// the next frame.
				crackedWidth = layout.networkLineThickness;
				crackedlines[i].lineWidth = crackedWidth;
				crackedlines[i].SetTextureScale(1.0f);
				crackedlines[i].Draw3D();
			}//for loop
		}
	}
	
	
	private void OnPostRender () {
		RedrawNetworkLines();
	}
}//CameraPostRender
