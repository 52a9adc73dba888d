using UnityEngine;

// This script makes sure the separator artwork and then titleboxes are always centered around the title box.
//		This is done to give the title bar a symmetrical look that is not possible without it. 
[ExecuteInEditMode]
public class PlaceTitleBarItems : MonoBehaviour
{
    public float separatorSize; //Size of separator texture.
    public float space; //ammount of empty space to leave around everytihng.
    public float decorationBoxSize; //How Big do we need to diplay the decroation boxes such that things line up
    public float labelSize; //How big is the labelSize in pixels;

    public float menuBarSize; //How long should the menu bar be;
    public GameObject[] separatorSizeGO;
    public GameObject[] decorationBoxSizeGO;
    public GameObject labelSizeGO;
    public GameObject menuBarSizeGO;




    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {

        if (menuBarSizeGO != null)
        {
            this.menuBarSize = menuBarSizeGO.transform.localScale.x;
        }

        labelSize = labelSizeGO.GetComponent<UILabel>().relativeSize.x * labelSizeGO.GetComponent<UILabel>().transform.localScale.x;

        // The order is space, separator, space, box, space, label, space, box, space, separator,
        // space. Example: menu 300, label 100, separator 10, space 5 gives boxes of 75. A label
        // wider than what remains makes the boxes negative.
        decorationBoxSize = (menuBarSize - labelSize - (2 * separatorSize) - (6 * space)) / 2;

        decorationBoxSizeGO[0].transform.localScale = new Vector3(decorationBoxSize, decorationBoxSizeGO[0].transform.localScale.y, decorationBoxSizeGO[0].transform.localScale.z);
        decorationBoxSizeGO[1].transform.localScale = new Vector3(decorationBoxSize, decorationBoxSizeGO[1].transform.localScale.y, decorationBoxSizeGO[1].transform.localScale.z);

        float temp = space;
        separatorSizeGO[0].transform.localPosition = new Vector3(temp, separatorSizeGO[0].transform.localPosition.y, separatorSizeGO[0].transform.localPosition.z);

        temp += space + separatorSize;
        decorationBoxSizeGO[0].transform.localPosition = new Vector3(temp, decorationBoxSizeGO[0].transform.localPosition.y, decorationBoxSizeGO[0].transform.localPosition.z);

        temp += space + decorationBoxSize;
        labelSizeGO.transform.localPosition = new Vector3(temp, labelSizeGO.transform.localPosition.y, labelSizeGO.transform.localPosition.z);

        temp += labelSize + space;
        decorationBoxSizeGO[1].transform.localPosition = new Vector3(temp, decorationBoxSizeGO[1].transform.localPosition.y, decorationBoxSizeGO[1].transform.localPosition.z);

        temp += decorationBoxSize + space;
        // With the example, positions are 5, 20, 100, 205 and 285. The last separator ends at 295
        // and a trailing space brings the row to 300.
        separatorSizeGO[1].transform.localPosition = new Vector3(temp, separatorSizeGO[1].transform.localPosition.y, separatorSizeGO[1].transform.localPosition.z);

    }
}
