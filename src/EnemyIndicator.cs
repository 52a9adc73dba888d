/*
 * Hides this indicator's UISprite while a dialog is running and shows it again afterwards, writing
 * the enabled flag only when it differs from the dialog state.
 */
using UnityEngine;

public class EnemyIndicator : MonoBehaviour {

    private UISprite tagSprite;
    
    void Awake ()
    {
        tagSprite = GetComponent<UISprite>();
    }
    
    void Update ()
    {
        if ( tagSprite.enabled && ConversationHandler.IsInDialog() )
        {
            DisableTagSprite();
        }
        else if ( !tagSprite.enabled && !ConversationHandler.IsInDialog() )
        {
            EnableTagSprite();
        }
    }
    
    private void EnableTagSprite()
    {
        tagSprite.enabled = true;
    }
    
    private void DisableTagSprite()
    {
        tagSprite.enabled = false;
    }
}
