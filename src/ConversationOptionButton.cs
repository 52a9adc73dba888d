/*
 * Turns one conversation option into an entry that reacts to hover and click. Hovering whitens the
 * label, shows the highlight sprite and reports the option to ConversationHUDManager. Clicking
 * restores the label and reports the selection. On clients the sprite and collider are switched
 * off and the input handlers return early. The label's starting color is captured once, in Awake
 * or in an earlier ResetColor call.
 */
using UnityEngine;

public class ConversationOptionButton : MonoBehaviour
{
    public UISprite highlightebBP;
    public UILabel label;
    bool hasInitialized = false;

    private Color _defaultColor;

	// Use this for initialization
	void Awake ()
    {
        if(!hasInitialized)
        {
            Init();
        }
	}

    void Start()
    {
        if(GameInfo.isClient)
        {
            highlightebBP.enabled = false;
            collider.enabled = false;
        }
    }

    void Init()
    {
        _defaultColor = label.color;
        hasInitialized = true;
    }
	
	void OnClick()
    {
        if(GameInfo.isClient)
            return;

        // Restores the gamma-space form of the captured color, not the raw captured value.
        label.color = _defaultColor.gamma;
        DisableHighlightBullerPoint(); //This is here atm to simulate mouseout (lazyness on my end)
        ConversationHUDManager.instance.OptionSelected(gameObject);
    }

    public void DisableHighlightBullerPoint()
    {
        highlightebBP.enabled = false;
    }

    public void EnableHighlightBullerPoint()
    {
        highlightebBP.enabled = true;
    }

    void OnHover(bool isOver)
    {
        if(GameInfo.isClient)
            return;

        if (isOver)
        {
            label.color = Color.white;
            EnableHighlightBullerPoint();
            ConversationHUDManager.instance.SetCurrentHighlightedBP(this);
            ConversationHUDManager.instance.SetOptionSelectedNumber(gameObject);

        }
        else
        {
            label.color = _defaultColor.gamma;
        }
    }

    public void ResetColor()
    {
        if(!hasInitialized)
        {
            Init();
        }
        label.color = _defaultColor.gamma;
    }
}
