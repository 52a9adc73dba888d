/*
 * Shows the mission time as mm:ss each frame, with minutes from missionTime.x and seconds from
 * missionTime.y.
 */
using UnityEngine;

public class ShowTime : MonoBehaviour
{
    private UILabel timeLabel;

    void Awake()
    {
        timeLabel = GetComponent<UILabel>();
    }
    void Update()
    {
        Vector3 time = InfoLevel.instance.missionTime;
        string minutes = Mathf.FloorToInt(time.x).ToString();
        string seconds = Mathf.FloorToInt(time.y).ToString();
        // Values below 10 get a leading zero, so 3.7 and 5.2 become "03:05".
        if(time.x < 10)
        {
            minutes = minutes.Insert(0, "0");
        }
        if(time.y < 10)
        {
            seconds = seconds.Insert(0, "0");
        }
        timeLabel.text = minutes + ":" + seconds;
    }
}
