/*
 * Manages the grid of floor buttons under the tactical map. In Awake it subscribes to the map's
 * maximise and minimise events. Each of those events destroys the buttons, sets the grid's cell
 * height and vertical offset, hides this object and resets the parent menu's isActivate flag. When
 * the object is enabled with no buttons yet, it builds one ShowFloor button per floor from
 * FloorManager. It then sizes the label fonts for the current map view.
 */
using UnityEngine;

public class SetFloorLabel : MonoBehaviour
{
    public GameObject buttonPrefab;

    public TacticalMapMaximizeInfo maximiseInfo;

    void Awake()
    {
        // Requires an object tagged "TacticalMap" with TacticalMapMaximizeInfo; subscribing in
        // Awake lets events arrive while this object is hidden.
        maximiseInfo = GameObject.FindGameObjectWithTag("TacticalMap").GetComponent<TacticalMapMaximizeInfo>();
        maximiseInfo.MaximiseTacticalMapEvent += OnMaximise;
        maximiseInfo.MinimiseTacticalMapEvent += OnMinimise;
    }

    // Use this for initialization
    void Start()
    {
        // Starts hidden; it is shown again elsewhere, which triggers OnEnable.
        NGUITools.SetActive(this.gameObject, false);
    }

    void OnMinimise()
    {
        // Minimised view uses 60-unit cells at y -55; maximised uses 35 at y -30.
        this.GetComponent<UIGrid>().cellHeight = 60;
        this.transform.LocalSetY(-55);
        // Backwards so indices stay valid; Destroy takes effect at the end of the frame, not
        // immediately.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        NGUITools.SetActive(this.gameObject, false);

        // Resets the parent ControlFloorPopupMenu's isActivate flag.
        this.transform.GetComponentInParent<ControlFloorPopupMenu>().isActivate = false;
    }

    void OnMaximise()
    {
        this.GetComponent<UIGrid>().cellHeight = 35;
        this.transform.LocalSetY(-30);
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        ControlFloorPopupMenu parentMenu = this.transform.GetComponentInParent<ControlFloorPopupMenu>();
        if (parentMenu != null) parentMenu.isActivate = false;

        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        //If the game isn't running, Singleton<FloorManager>.Instance might should not be accessed.
        if (!Singleton<FloorManager>.IsInstantiated) return;

        // Existing labels signal that buttons were already built, so buttons are created only when
        // none are present.
        UILabel[] labels = this.GetComponentsInChildren<UILabel>();

        if (labels.Length == 0)
        {
            // Builds one button for each floor index from 0 to FloorCount - 1, e.g. 3 floors give
            // buttons 0, 1, 2. The label text is taken from FloorNames at the same index.
            for (int i = 0; i < Singleton<FloorManager>.Instance.FloorCount; i++)
            {
                GameObject temp = (GameObject)Instantiate(buttonPrefab, Vector3.zero, Quaternion.identity);
                temp.transform.parent = this.transform;
                temp.transform.localPosition = Vector3.zero;
                temp.transform.localScale = Vector3.one;

                // SetFloor also subscribes the button to FloorSelector events and sets its first
                // sprite.
                temp.GetComponent<ShowFloor>().SetFloor(i);

                UILabel label = temp.GetComponent<ShowFloor>().LabelFloor;

                label.text = Singleton<FloorManager>.Instance.FloorNames[i];

                // Font size 9 in the maximised map, 18 otherwise.
                if (TacticalMapMaximized())
                {
                    label.fontSize = 9;
                }
                else
                {
                    label.fontSize = 18;
                }
            }
            // Lays out the new children in the grid once they are all created.
            GetComponent<UIGrid>().Reposition();
        }

        // labels was read before any buttons were built, so this only resizes labels that already
        // existed.
        for (int i = 0; i < labels.Length; i++)
        {
            if (TacticalMapMaximized())
            {
                labels[i].fontSize = 9;
            }
            else
            {
                labels[i].fontSize = 18;
            }
        }
    }

    #region Private Methods

    private bool TacticalMapMaximized()
    {
        if (maximiseInfo.isInMaximizedView)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Stretches the prefab's first child label over the prefab with zero offsets on all four
    /// sides.
    /// </summary>
    private void SetAnchorsLabels(GameObject prefab)
    {
        UILabel label = prefab.transform.GetChild(0).GetComponent<UILabel>();

        label.SetAnchor(prefab.transform);
        label.rightAnchor.absolute = 0;
        label.leftAnchor.absolute = 0;
        label.topAnchor.absolute = 0;
        label.bottomAnchor.absolute = 0;
    }

    /// <summary>
    /// Anchors the sprite left and right to this object's parent; the top and bottom targets are
    /// cleared.
    /// </summary>
    private void SetAnchors(GameObject prefab)
    {
        UISprite sprite = prefab.GetComponent<UISprite>();
        sprite.SetAnchor(transform.parent.gameObject);

        sprite.rightAnchor.absolute = 0;
        sprite.leftAnchor.absolute = 0;
        // remove the the top and bottom anchors since they are set by the top button and bottom button
        sprite.topAnchor.target = null;
        sprite.bottomAnchor.target = null;
    }
    #endregion
}
