/*
 * On F8, or Left Command held while C is pressed, collects a debug bundle into a folder named by
 * timestamp under the game's root path. The bundle holds a screenshot, the current profile's save
 * folder, the settings and controls files, mission debug data and the output log. The files listed
 * in that folder are zipped into one archive next to them and then deleted, and a confirmation
 * sound plays. TakeAndSaveScreenshotOnly instead saves only a screenshot to the desktop.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class QADebugTool : MonoBehaviour
{
    /// <summary>
    /// Loaded once at Start; it may be null, and every play call checks for that.
    /// </summary>
    private AudioClip soundTakeScreenshot;

    private void Start()
    {
        soundTakeScreenshot = (AudioClip)Resources.Load("Audio/ScreenshotTake/ScreenshotTake");
    }

    private void LateUpdate()
    {
        // && binds tighter than ||, so either F8 alone works, or C pressed while Left Command is
        // held.
        if (Input.GetKeyDown(KeyCode.F8) || Input.GetKey(KeyCode.LeftCommand) && Input.GetKeyDown(KeyCode.C))
        {
            StartCoroutine(TakeAndSaveAllDebugInformation());
        }
    }

    private void TakeAndSaveScreenshotOnly()
    {
        Debug.LogError("Taking screenshot");
        // The timestamp has one-second resolution, so two captures in the same second write to the
        // same name.
        var filename = string.Format("{0}/Clandestine_{1}.png", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));

        Application.CaptureScreenshot(filename);

        if (soundTakeScreenshot != null)
        {
            AudioSource.PlayClipAtPoint(soundTakeScreenshot, transform.position);
        }
    }

    private IEnumerator TakeAndSaveAllDebugInformation()
    {
        Debug.LogError("Taking screenshot and saving debug information ");

        var root = GamePaths.GetRootDirPath();
        // The same timestamp names the folder, the screenshot and the zip.
        var time = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");

        var folderPath = root + IoUtil.DirectorySeparator + time;

        // The {0} in the format string receives the timestamp; the folder path is joined into the
        // format text before formatting.
        var screenShotFileName = string.Format(folderPath + IoUtil.DirectorySeparator + "Clandestine_{0}.png", time);

        // The folder is created first, because the screenshot coroutine writes into it.
        IoUtil.DirectoryCreate(folderPath);

        //do screenshot
        yield return StartCoroutine(TakeScreenshot(screenShotFileName));

        //copy save folder
        IoUtil.DirectoryCopy(GamePaths.GetCreateSaveProfileDirPath(ProfileManager.CurrentProfile.Number), folderPath, true);

        //copy configs
        IoUtil.FileCopy(GamePaths.GetCreateSettingsFilePath(), folderPath + IoUtil.DirectorySeparator + "settings.ini");
        IoUtil.FileCopy(GamePaths.GetCreateControlsFilePath(), folderPath + IoUtil.DirectorySeparator + "controls.ini");

        //save mission debug data, this will overwrite the savegame with the latest mission data
        if (SaveManager.instance != null)
        {
            SaveManager.instance.SaveMissionDebugData(folderPath);
        }

        //copy output log
        var outputFileName = "output_log.txt";
        IoUtil.FileCopy(Application.dataPath + IoUtil.DirectorySeparator + outputFileName, folderPath + IoUtil.DirectorySeparator + outputFileName);

        //zip all the content
        string[] filenames = IoUtil.GetFullFileNamesAt(folderPath);
        // The file list is taken before the zip is written, so the archive is not in the list and
        // survives the deletion below.
        ZipUtil.Zip(folderPath + IoUtil.DirectorySeparator + "Debug_" + time + ".zip", filenames);

        //delete the content after zipped
        foreach (var filename in filenames)
        {
            IoUtil.FileDelete(filename);
        }

        if (soundTakeScreenshot != null)
        {
            AudioSource.PlayClipAtPoint(soundTakeScreenshot, transform.position);
        }

    }

    private static IEnumerator TakeScreenshot(string filePath)
    {
        // Waiting until the end of the frame lets ReadPixels capture the fully rendered frame.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;

        // RGB24 drops alpha, and false turns off mipmaps, so the PNG matches the screen size
        // exactly.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        byte[] screenshot = tex.EncodeToPNG();
        IoUtil.OutputByteArrToFile(filePath, screenshot);
    }
}
