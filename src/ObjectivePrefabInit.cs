/*
 * Fades in an objective entry: Awake makes the background, labels and flag transparent and
 * remembers the label colors. ShowObjective then starts Update lerping each part back toward white
 * or its stored color. Separately, once the objective text wraps onto several lines, the
 * background is switched to a larger frame and the parent UITable repositioned.
 */
using UnityEngine;

public class ObjectivePrefabInit : MonoBehaviour
{
	private bool startFadeOut;
	private UnityEngine.Color objectiveLabelColor;
        public UILabel HeaderLabel;
        public UILabel ObjectiveLabel;
        public UISprite FlagIcon;
        private UISprite backgroundSprite;
        /// <summary>
        /// White with zero alpha, so hidden parts keep white as their hue while invisible.
        /// </summary>
        private Color transparentColor = new Color ( 1f, 1f, 1f, 0f );
        /// <summary>
        /// Lerp rate per second; at 60 frames per second each frame closes about a sixth of the
        /// remaining gap.
        /// </summary>
        private float fadeSpeed = 10f;
        private Color headerLabelColor;
        private bool isBGSetup;

        void Awake()
        {
            backgroundSprite = GetComponent<UISprite>();
            backgroundSprite.color = transparentColor;

            if ( HeaderLabel )
            {
                headerLabelColor = HeaderLabel.color;
                HeaderLabel.color = transparentColor;
            }

            if ( ObjectiveLabel )
            {
            objectiveLabelColor = ObjectiveLabel.color;
                ObjectiveLabel.color = transparentColor;
            }

            if ( FlagIcon )
            {
                FlagIcon.color = transparentColor;  
            }
        }

        void Update()
        {
            // too much to worry at the start of match
            if ( !MissionFlowManager.gameHasStarted )
            {
                return;
            }

            if ( startFadeOut )
            {
                backgroundSprite.color = Color.Lerp( backgroundSprite.color, Color.white, fadeSpeed * Time.deltaTime );

                if ( HeaderLabel )
                {
                    HeaderLabel.color = Color.Lerp( HeaderLabel.color, headerLabelColor, fadeSpeed * Time.deltaTime );
                }
                
                if ( ObjectiveLabel )
                {
                    ObjectiveLabel.color = Color.Lerp( ObjectiveLabel.color, objectiveLabelColor, fadeSpeed * Time.deltaTime );
                }

                if ( FlagIcon )
                {
                    FlagIcon.color = Color.Lerp( FlagIcon.color, Color.white, fadeSpeed * Time.deltaTime  );
                }

                if ( FlagIcon )
                {
                    // Only the flag's alpha ends the fade, at 0.98, since a Lerp with a fraction
                    // below 1 approaches its target without landing on it.
                    if ( FlagIcon.color.a >= 0.98f )
                    {
                        startFadeOut = false;
                    }
                }
            }

            if ( !isBGSetup )
            {
                // A newline in the label's processed text triggers the one-time switch to the
                // larger frame.
                if ( ObjectiveLabel.processedText.Contains( "\n" ) )
                {
                    // Backgrounds already named HUDObjective or HUDGeneralFrameBig are left alone
                    // and isBGSetup stays false, so this check repeats every frame.
                    if ( false == backgroundSprite.spriteName.Equals( "HUDObjective" ) && false == backgroundSprite.spriteName.Equals( "HUDGeneralFrameBig" ) )
                    {
                        Debug.Log( "Setting up correct background for objectives" );

                        backgroundSprite.spriteName = "HUDGeneralFrameBig";
                        backgroundSprite.MakePixelPerfect();
                        isBGSetup = true;
                        // MakePixelPerfect resizes the sprite to the new frame, and the parent
                        // table is repositioned so it lays out its entries again for the new size.
                        GetComponentInParent<UITable>().Reposition();
                    }
                }                  
            }
        }

        public void ShowObjective()
        {
                startFadeOut = true;
        }
}
