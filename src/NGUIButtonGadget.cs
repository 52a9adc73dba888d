/*
 * Component holding one inspector-set GadgetType; it has no behaviour of its own.
 */
using UnityEngine;

public class NGUIButtonGadget : MonoBehaviour {
	public GadgetType gadgetType;

}
