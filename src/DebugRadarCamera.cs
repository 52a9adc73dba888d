/*
 * Each frame, switches the radar UI between two layouts: debug mode hides debugElements 0 and 1
 * and enlarges element 2 to scale 800, while normal mode shows them and sets 220. The array needs
 * at least three entries.
 */
using UnityEngine;

public class DebugRadarCamera : MonoBehaviour
{
	public GameObject[] debugElements;
	public bool isDebugMode;

	
	// Update is called once per frame
	void Update ()
	{
		if(isDebugMode == true)
		{
			debugElements[0].SetActive(false);
			debugElements[1].SetActive(false);
			debugElements[2].transform.localPosition = new Vector3(400, 250, 0);
			debugElements[2].transform.localScale = new Vector3(800, 800, 1);	
		}
		else
		{
			debugElements[0].SetActive(true);
			debugElements[1].SetActive(true);
			debugElements[2].transform.localPosition = new Vector3(0, 5, 0);
			debugElements[2].transform.localScale = new Vector3(220, 220, 1);
		}
	}
}
