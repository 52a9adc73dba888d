/*
 * Once the sibling slider reaches 0.96, hands a transparent, enabled sprite to the loading screen,
 * which fades it in.
 */
using UnityEngine;

public class LoadingCompletedImage : MonoBehaviour {
    bool stop=false;

    public UISprite completedLoadingImage;
	
    public void ValueChange() {
        if (!stop && GetComponent<UISlider>().value >= 0.96f) {
            // Set first so that later value changes never repeat the hand-off.
            stop = true;
            completedLoadingImage.color = new Color(completedLoadingImage.color.r,completedLoadingImage.color.g,completedLoadingImage.color.b,0);
            completedLoadingImage.enabled = true;
            GameObject.FindGameObjectWithTag("LoadingScreen").GetComponent<LoadingScreenManager>().LoadCompleted(completedLoadingImage);
        }
    }
}
