/*
 * Extends UIButtonScale with a pulse scale that defaults to 1.05 on each axis.
 */
using UnityEngine;

public class UIButtonScaleNetworkIcon : UIButtonScale {

	public Vector3 pulse = new Vector3(1.05f, 1.05f, 1.05f);

}
