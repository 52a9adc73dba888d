using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LoadingScreenManager : MonoBehaviour {
    public static Action<LoadingScreenManager> OnLoadingScreenCreated;
    public static Action<LoadingScreenManager> OnLoadingScreenDestroyed;

	public UISlider slider;
    public UILabel loadingLabel;
    public UILabel hintLabel;
    public bool newHint = false;
    float value;
    public static LoadingScreenManager instance;

    void Awake()
    {
        // Only the first instance lives; a duplicate created by a scene reload destroys itself
        // before touching any state or raising the created event.
        if (instance != null) // we only want one of this object. This comes into play when reloading a scene while the LS is still active
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        slider = GetComponent<LoadingScreenManager>().slider;
        // Kept across scene loads so the bar survives the load it reports on.
        DontDestroyOnLoad(transform.gameObject);
        loadingLabel.text = string.Empty;
        hintLabel.text = string.Empty;

        if (OnLoadingScreenCreated != null) OnLoadingScreenCreated(this);
    }

    void OnDestroy()
    {
        if (OnLoadingScreenDestroyed != null) OnLoadingScreenDestroyed(this);
    }

	void Start()
    {
        if (LocalizationGUI.instance)
        {
            loadingLabel.text = LocalizationGUI.instance.Localized_Data["LoadingProgress"].ToUpperInvariant();
            hintLabel.text = SelectHint();
        }
	}

    bool fadeInLoadingImage=false;

    UISprite finalLoadingImage;

    float alphaValue;

    public void LoadCompleted(UISprite finalLoadingImage) {
        alphaValue = 0;
        this.finalLoadingImage = finalLoadingImage;
        fadeInLoadingImage = true;
    }
	
    IEnumerator RemoveLoadingScreen() {
        yield return new WaitForSeconds(.5f);
        Destroy(gameObject);
    }

    public static void LoadingBarValue(float val)
    {
        // this could trigger once the scene is destroyed, so before updating any data, we ensure that the current loading screen exists
        if (GameObject.FindGameObjectWithTag("LoadingScreen") == null)
        {
            GameObject tmp=(GameObject)Instantiate(Resources.Load("LoadingScreen/LoadingScreen"));
        }
        instance.value = val;
    }

    float sinceLastHintUpdate = 0.0f;
    float hintUpdateFrequency = 10.0f;

	void Update () {

        if (newHint)
        {
            newHint = false;
            hintLabel.text = SelectHint();
        }

        sinceLastHintUpdate += Time.deltaTime;
        if (sinceLastHintUpdate > hintUpdateFrequency)
        {
            hintLabel.text = SelectHint();
            sinceLastHintUpdate = 0.0f;
        }

        if (fadeInLoadingImage)
        {
            // Lerp toward 1 by deltaTime approaches 1 without reaching it, so the 0.95 threshold
            // ends the fade; at 60 fps this takes about 180 frames, roughly three seconds.
            alphaValue = Mathf.Lerp(alphaValue, 1, Time.deltaTime);
            finalLoadingImage.color = new Color(finalLoadingImage.color.r,finalLoadingImage.color.g,finalLoadingImage.color.b, alphaValue);
            if (alphaValue>.95f) {
                fadeInLoadingImage = false;
                alphaValue = 0;
                // The loaded notification is sent before this object is destroyed and memory is
                // released.
                MissionFlowManager.instance.OnGameLoaded();
                Destroy(gameObject);
                MemoryManager.ReleaseUnusedMemory();
            }
        }else
        {
            // The bar eases toward the reported value instead of jumping; it is not moved while
            // the completion image fades.
            slider.value = Mathf.Lerp(slider.value,value,Time.deltaTime);
        }
	}

    public static void UpdateLoadingText(string newText) {
        // this could trigger once the scene is destroyed, so before updating any data, we ensure that the current loading screen exists
        if (GameObject.FindGameObjectWithTag("LoadingScreen") == null)
        {
            Instantiate(Resources.Load("LoadingScreen/LoadingScreen"));
        }

        instance.loadingLabel.text = newText.ToUpperInvariant();
    }

    /// <summary>
    /// Returns a random hint
    /// </summary>
    string SelectHint()
    {
        if (LocalizationGUI.instance != null)
        {
            List<string> tmp = new List<string>();
            foreach (string s in LocalizationGUI.instance.Localized_Data.Keys)
            {
                // hints (present and future) have this common prefix
                if (s.StartsWith("LoadingHint"))
                {
                    tmp.Add(LocalizationGUI.instance.Localized_Data[s]);
                }
            }

            if (tmp.Count > 0)
            {
                string hint = tmp[UnityEngine.Random.Range(0, tmp.Count)];
                // Tags in the hint are processed with this colour before upper-casing.
                TextManipulation.ProcessTagsInText(ref hint, "68ace1");
                return hint.ToUpperInvariant();
            }
        }

        // if we have no data, we show nothing
        return string.Empty;
    }
}
