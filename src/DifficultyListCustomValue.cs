/*
 * Holds a private DropdownList field; its Start method has an empty body.
 */
using UnityEngine;

public class DifficultyListCustomValue : MonoBehaviour
{
    private DropdownList dropdownList;

    private void Start()
    {
    }
}
