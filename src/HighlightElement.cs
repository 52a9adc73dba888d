using UnityEngine;

/// <summary>
/// Marks a highlight object that a tutorial step switches on while it runs.
/// </summary>
public class HighlightElement : MonoBehaviour
{
}
