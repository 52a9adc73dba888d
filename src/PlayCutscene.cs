/*
 * Plays a list of movie textures in sequence, each with an optional audio cue, and then loads the
 * level chosen by LevelSelector. Update watches each movie and a two-press Escape skip. It calls
 * StartLevelOrNextMovie when a movie ends or is skipped. That method either fades into the next
 * movie or goes through StartLoading to LoadLevel. LoadLevel picks the loading route by server,
 * multiplayer or single-player mode and by whether the target is "Lobby".
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using InControl;

public class PlayCutscene : Photon.MonoBehaviour
{
    [TooltipAttribute("Can this cutscene be skipped?")]
    public bool IsSkippable = true;
    [TooltipAttribute("Show the loading screen at the end so it blends with the loading screen of the next level")]
    public bool ShowLoadingscreenOnFinshed;
    [TooltipAttribute("Only the server can skip this cutscene if possible and then both client and server will moveto the next level")]
    public bool LoadKBEOnFinished = true;
    [TooltipAttribute("Only the server can skip this cutscene if possible and then both client and server will moveto the next level")]
    public bool FadeInWhenDone = false;
    public Camera CameraReference;
    public List<Texture> MovieTextureList;
    [SerializeField]
    private SECTR_AudioCue[] _movieAudioAssets;
    private MovieTexture briefingMovieTexture;
    private LA_AudioSource _briefingMovieAudio;
    /// <summary>
    /// This is the window, in seconds, for the second Escape press that confirms a skip.
    /// </summary>
    private const int MAXSECONDSSKIP = 3;
    /// <summary>
    /// It starts at -1 so that the first increment selects movie 0.
    /// </summary>
    private int movieIndex = -1;
    private bool hasStarted;
    private string levelToLoad;
    private bool skipKeyPressed;
    private bool checkSkipPressedAgain;    
    private    float startTimePressedEsc;

    public MovieTexture BriefingMovieTexture
    {
        get
        {
            return briefingMovieTexture;
        }
    }

    private void Awake()
    {
        if (LoadingScreenManager.instance != null)
        {
            Destroy(LoadingScreenManager.instance.gameObject);
        }

        // A LevelSelector component must be on the same object, or GetComponent returns null and
        // this line throws.
        levelToLoad = GetComponent<LevelSelector>().GetSelectedSceneName();
    }
    
    private void LoadAndPlayNextMovieTexture()
    {
        if (briefingMovieTexture)
        {
            Stop();
        }

        CameraFade.StartAlphaFade(Color.black, true, 1f, 0, null, true);

        movieIndex++;
        // The cast gives null if the list entry is not a MovieTexture.
        briefingMovieTexture = MovieTextureList[movieIndex] as MovieTexture;

        SECTR_AudioCue audioCue = null;
        // The audio array may be shorter than the movie list, and movies past its end play without
        // audio.
        if (_movieAudioAssets != null && _movieAudioAssets.Length > movieIndex)
        {
            audioCue = _movieAudioAssets[movieIndex];
        }

        if (audioCue)
        {
            _briefingMovieAudio = JallaTec.Factory.New(audioCue, Vector3.zero)
                .SetKeepPlayingOnZeroVolume(true)
                .SetAudioBus(AudioBusManager.GetMasterBus())
                .Instantiate(BriefingMovieAudioDone);
        }

        Play();
    }

    /// <summary>
    /// Only the current source's reference is cleared, so a late callback from an earlier movie's
    /// audio cannot drop a newer one.
    /// </summary>
    private void BriefingMovieAudioDone(LA_AudioSource laas)
    {
        if (laas == _briefingMovieAudio)
        {
            _briefingMovieAudio = null;
        }
    }

    // Use this for initialization
    private void Start ()
    {
        if (!Screen.lockCursor)
        {
            Screen.lockCursor = true;
        }

        LoadAndPlayNextMovieTexture();
    }

    private void OnGUI()
    {
        if (IsSkippable && checkSkipPressedAgain && hasStarted)
        {
            GUI.Label(new Rect(Screen.width - 250, Screen.height - 50, 100, 20), "Press [Esc] again to Skip", GUIStyles.instance.SkipMovieLabel);
        }
    }

    // Update is called once per frame
    private void Update ()
    {
        // Update does nothing between StartLevelOrNextMovie and the next Play, so a fade in
        // progress is not triggered again.
        if (hasStarted)
        {
            if (checkSkipPressedAgain)
            {
                // Example: Escape at t=10 opens the window, and a press at t=12 (2 < 3) marks the
                // skip. A press at t=13.5 first closes the window and then, in the branch below,
                // reopens it from 13.5.
                if ((Time.time - startTimePressedEsc < MAXSECONDSSKIP) && Input.GetKeyDown(KeyCode.Escape))
                {
                    skipKeyPressed = true;
                }
                else if (Time.time - startTimePressedEsc > MAXSECONDSSKIP)
                {                    
                    if (checkSkipPressedAgain)
                    {
                        checkSkipPressedAgain = false;
                    }
                }
            }

            // A first press only arms the window, because the branches are checked in order and
            // the skip is never reached in the same frame.
            if (Input.GetKeyDown(KeyCode.Escape) && !checkSkipPressedAgain && !skipKeyPressed)
            {
                checkSkipPressedAgain = true;
                startTimePressedEsc = Time.time;
            }
            else if (IsSkippable && briefingMovieTexture.isPlaying && skipKeyPressed)
            {
                StartLevelOrNextMovie();
            }
            else if (!briefingMovieTexture.isPlaying)
            {
                StartLevelOrNextMovie();
            }
        }
	}

    private void StartLevelOrNextMovie()
    {
        // Clearing all three flags resets the skip state before the next movie.
        hasStarted = false;
        skipKeyPressed = false;
        checkSkipPressedAgain = false;

        // With three movies, index 0 and 1 fade into the next one and index 2 goes on to loading.
        if (movieIndex < (MovieTextureList.Count - 1))
        {
            CameraFade.StartAlphaFade(Color.black, false, 1f, 0, LoadAndPlayNextMovieTexture, false);
        }
        else
        {
            if (ShowLoadingscreenOnFinshed)
            {
                CameraFade.StartAlphaFade(Color.black, false, 1f, 0, StartLoading, true);
            }
            else
            {
                StartLoading();
            }
        }
    }

    private void StartLoading()
    {
        // For every target except the lobby, the audio fades out and a LevelTransition object is
        // created if none exists yet.
        if (levelToLoad != "Lobby")
        {
            if (_briefingMovieAudio)
            {
                _briefingMovieAudio.FadeOut(2f, stopWhenDone:true);
            }
            
            if (LevelTransition.instance == null)
            {
                Instantiate(Resources.Load("NetworkCommunication/LevelTransition"));
            }
        }

        if (ShowLoadingscreenOnFinshed)
        {            
            LoadingScreenManager.LoadingBarValue(0.3f);
            // Invoke finds the method by its name, so renaming LoadLevel breaks this delayed call.
            Invoke("LoadLevel", 1f);
        }
        else
        {
            LoadLevel();
        } 
    }

    private void LoadLevel()
    {
        if (GameInfo.isServer && GameInfo.IsMulti())
        {
            if (GameInfo.GetLevelName() == "IntroCinematic")
            {
                // Steam errors are logged, not thrown, so the level still loads.
                try
                {
                    if (SteamManager.Initialized)
                        FindObjectOfType<SteamInviteFriends>().RoomCreated();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }

            Stop();
            if (LoadKBEOnFinished)
            {
                // Enum.Parse throws if levelToLoad is not a member name of GameLevels.
                GameLevels level = (GameLevels)Enum.Parse(typeof (GameLevels), levelToLoad);
                LevelTransition.instance.SelectNewLevel(levelToLoad);            
                LevelTransition.instance.LoadSelectedLevel();
            }
            else
            {
                LoadAndInitializeLevel.StartMultiTransferSequence(levelToLoad);
            }
        }
        else if (GameInfo.IsSingle())
        {
            if (levelToLoad == "Lobby")
            {
                if (FadeInWhenDone)
                {
                    // Stopping the movie and loading the level both happen in the fade callback,
                    // so the movie keeps showing while the fade runs.
                    CameraFade.StartAlphaFade(Color.black, false, 1f, 0,
                        () =>
                        {
                            Stop();
                            Application.LoadLevel(levelToLoad);
                        }, true);

                    if (_briefingMovieAudio != null)
                    {
                        _briefingMovieAudio.FadeOut(2f, stopWhenDone:true);
                    }
                }
                else
                {
                    Stop();
                    Application.LoadLevel(levelToLoad);
                }
            }
            else
            {

                Stop();
                LoadAndInitializeLevel.StartMultiTransferSequence(levelToLoad);
            }
        }
    }

    public void Stop()
    {
        // briefingMovieTexture must be set before this is called, so it needs at least one prior
        // LoadAndPlayNextMovieTexture.
        briefingMovieTexture.Stop();
        if (_briefingMovieAudio != null)
        {
            _briefingMovieAudio.Stop();
        }
        _briefingMovieAudio = null;
    }

    public void Play()
    {
        // Setting hasStarted lets Update start watching for the end of the movie and for skips.
        hasStarted = true;
        GUITexture guiTex = GetComponent<GUITexture>();

        if(guiTex.texture != briefingMovieTexture)
        {
            guiTex.texture = briefingMovieTexture;
        }
    
        briefingMovieTexture.Play();
        if (_briefingMovieAudio != null)
        {
            _briefingMovieAudio.Play();
        }
    }
}
