/*
 * Keeps this widget square each frame, its side being the background width plus scale.
 */
using UnityEngine ;

public class NetworkViewIconSelectionSprite : MonoBehaviour {

		public UISprite background;
		public int scale;

		void LateUpdate(){
				gameObject.GetComponent<UIWidget>().width = background.width + scale;
				gameObject.GetComponent<UIWidget>().height = background.width + scale;
		}
}
