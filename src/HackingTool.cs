/*
 * On Start, registers panel, not this object, in the tool list of the Hacker-tagged controller.
 */
using UnityEngine;

public class HackingTool : MonoBehaviour
{

    public bool isActivated;

    public GameObject panel;

    void Start()
    {
        HackerController hacker = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();
        hacker.UpdateHackingToolList(panel);
    }
}
