/*
 * Sets the first child UILabel's colour to white on each hover message.
 */
using UnityEngine;

public class EntryButtonHover : MonoBehaviour {
    // Use this for initialization
    void Start ()
    {
	
	}

    void OnHover()
    {
        gameObject.GetComponentInChildren<UILabel>().color = Color.white;
    }
}
