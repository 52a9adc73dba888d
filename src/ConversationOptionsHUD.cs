/*
 * Holds an inspector-assigned list of option objects for the conversation HUD.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConversationOptionsHUD : MonoBehaviour {

	public List<GameObject> options;
}
