/*
 * Shows a TV-static overlay and moves its texture to a random offset Frequency times per second,
 * using a coroutine that runs while the overlay is active. Awake registers the most recently
 * created instance as the static instance. Whether the overlay is shown depends on the game role:
 * the MC role turns it on and the Agent role turns it off.
 */
using UnityEngine;
using System.Collections;

public class TVNoiseController : MonoBehaviour
{
    public GameObject TVNoise;

    // Singleton
    public static TVNoiseController instance;

    public float Frequency = 10f;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        TVNoise.SetActive(false);
    }

    void OnBrokenCamera()
    {
        
    }

    /// <summary>
    /// Loops until the overlay is deactivated, so DisableNoise also ends it after the current wait;
    /// with Frequency 10 the wait is 0.1 s.
    /// </summary>
    IEnumerator UpdateNoiseTexture(float waittime)
    {
        while (TVNoise.activeSelf)
        {

            Vector2 offset = new Vector2(Random.value, Random.value);
            TVNoise.renderer.material.SetTextureOffset("_MainTex", offset);
            yield return new WaitForSeconds(waittime);
        }
    }
    
    public void EnableNoiseFromInteractable() 
    {
        try
        {
            if (GameInfo.gameRole == GameRole.MC)
            {
                SecurityCamInteractable currentCam = ManualCameraController.instance.CurrentCamera;
                if (currentCam == null)
                {
                    Debug.LogError("EnableNoiseFromInteractable has null camera currentCam");
                    return;
                }

                // For the MC role, static appears only when the currently viewed security camera
                // is destroyed or its broken model is shown; any exception is caught and logged.
                if (currentCam.cameraState == SecurityCamInteractable.SecurityCamStates.Destroyed 
                    || currentCam.brokenCameraModel.activeSelf)
                {
                    TVNoise.SetActive(true);
                    StopCoroutine("UpdateNoiseTexture");
                    StartCoroutine("UpdateNoiseTexture", 1 / Frequency);
                }
            }

            if (GameInfo.gameRole == GameRole.Agent)
            {
                TVNoise.SetActive(false);
                StopCoroutine("UpdateNoiseTexture");
                StartCoroutine("UpdateNoiseTexture", 1 / Frequency);
           }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }
    public void EnableNoise()
    {
        if (GameInfo.gameRole == GameRole.MC)
        {
            TVNoise.SetActive(true);
            // Stopping the coroutine by name first keeps a single one running when noise is
            // enabled repeatedly.
            StopCoroutine("UpdateNoiseTexture");
            StartCoroutine("UpdateNoiseTexture", 1 / Frequency);
        }

        if (GameInfo.gameRole == GameRole.Agent)
        {
            TVNoise.SetActive(false);
            StopCoroutine("UpdateNoiseTexture");
            StartCoroutine("UpdateNoiseTexture", 1 / Frequency);
        }
    }


    public void DisableNoise()
    {
        TVNoise.SetActive(false);
    }
}
