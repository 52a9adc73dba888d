/*
 * Holds one private file path string; its Start is empty, so the component does nothing at
 * runtime.
 */
using UnityEngine;

public class AddLevelToBriefingSim : MonoBehaviour
{
    private string filename = "C:/blahblah_yourfilepath/yourtextfile.txt";

    void Start()
    {
    }
}
