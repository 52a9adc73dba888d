/*
 * Builds, and creates on demand, the per-user directories and file paths the game writes to. The
 * root sits under the user's documents folder on Windows and under local application data on
 * Mac/Linux, with saves, per-profile, screenshot, settings and controls locations built on top of
 * it. Folder and file names come from the StringValue attributes on the PathSegment and SaveType
 * enums, read through StringEnum.GetStringValue. Save paths chain from GetSaveFilepath through
 * GetCreateSaveProfileDirPath and GetCreateSaveDirPath down to GetRootDirPath. When Steam is
 * initialized, the saves directory is nested under the Steam user ID and seeded from the plain
 * saves folder on first use.
 */
using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using CodeBureau;

public static class GamePaths
{
    /// <summary>
    /// Appended to a SaveType's string value in GetSaveFilename; for example, SaveType.Headquarters
    /// becomes "HQ.sav".
    /// </summary>
    const string SaveFileExtension = ".sav";

    public const string settingsFileName = "settings.ini";
    public const string controlsFileName = "controls.ini";

    /// <summary>
    /// Each member's StringValue is the literal folder name placed in paths. ProfilePrefix is also
    /// the marker GetCreateSaveDirPath uses to decide which folders under a Steam save directory
    /// are kept.
    /// </summary>
    public enum PathSegment
    {
        [StringValue("My Games")]
        GameRoot,
        [StringValue("Clandestine")]
        ClandestineFolder,
        [StringValue("Saves")]
        Saves,
        [StringValue("Profile")]
        ProfilePrefix,
        [StringValue("Screenshots")]
        Screenshots,
        [StringValue("GUIDs_Folder")]
        Guids,
        [StringValue("Log exports")]
        Logs,
        [StringValue("_Scripts")]
        Scripts,
        [StringValue("ObjectivesXMLs")]
        ObjectivesXMLs
    }

    /// <summary>
    /// The string value is the save file's base name, so the enum member name and the file name can
    /// differ, as with Headquarters.
    /// </summary>
    public enum SaveType
    {
        [StringValue("MissionStart")]
        MissionStart,
        [StringValue("MissionProgress")]
        MissionProgress,
        [StringValue("HQ")]
        Headquarters,
        [StringValue("Profile")]
        Profile,
        [StringValue("MissionDebugData")]
        MissionDebugData
    }

    /// <summary>
    /// Read only by GetCreateRootDirPath to choose between the two root layouts.
    /// </summary>
    public enum Platform
    {
        Windows,
        MacLinux
    }

    public static string GetCreateScreenshotsDirPath()
    {
        // The root path already ends with a separator, so the segment is appended directly and a
        // trailing separator is added for callers to append file names.
        var outPath = GetRootDirPath() + StringEnum.GetStringValue(PathSegment.Screenshots) + IoUtil.DirectorySeparator;
        IoUtil.DirectoryCreate(outPath);
        return outPath;
    }

    /// <summary>
    /// Returns a directory path to contain the game save.
    /// </summary>
    public static string GetCreateSaveDirPath()
    {
        // Holds the plain saves directory until the Steam branch replaces it with the per-user
        // subfolder.
        string saveRootDir = "";

        var dir = GetRootDirPath() + StringEnum.GetStringValue(PathSegment.Saves) + IoUtil.DirectorySeparator;

        saveRootDir = dir;

        // Check we're using Steam and we can find a user ID
        var usingSteamIdSave = false;
        // Any exception in the Steam branch is logged, and usingSteamIdSave stays false unless the
        // branch completes, so the method falls back to the plain saves directory.
        try
        {
            if (SteamManager.Initialized)
            {
                CSteamID localId = SteamUser.GetSteamID();
                // For example, this gives root + "Saves/" + the numeric Steam ID + "/".
                saveRootDir = dir + localId.m_SteamID + IoUtil.DirectorySeparator;

                // Only the first time this Steam user has no folder, the plain saves directory is
                // copied into the new per-user one.
                if (!Directory.Exists(saveRootDir))
                {
                    // if directory doesn't exist then create it, copy files over and then delete everything apart from standard profiles
                    IoUtil.DirectoryCreate(saveRootDir);
                    Debug.Log(localId + "Steam ID: " + localId.m_SteamID);
                    IoUtil.DirectoryCopy(dir, saveRootDir, true);
                }
                // Only the folder names are kept, not full paths, so the test below matches the
                // bare name against the profile prefix.
                var profileDirs = Directory.GetDirectories(saveRootDir).Select(d => new DirectoryInfo(d).Name).ToArray();
                foreach (var profileDir in profileDirs)
                {
                    // This check runs on every call, not just after the copy. Contains is used, so
                    // any name holding the prefix anywhere survives, while every other folder is
                    // deleted, such as another user's Steam ID folder carried over by the copy.
                    if (!profileDir.Contains(StringEnum.GetStringValue(PathSegment.ProfilePrefix)))
                    {
                        Debug.Log("Removing directory called " + profileDir + " inside " + saveRootDir + " as it doesn't match standard naming for profiles");
                        IoUtil.DirectoryDelete(saveRootDir + IoUtil.DirectorySeparator + profileDir);
                    }
                }
                usingSteamIdSave = true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        if (usingSteamIdSave)
        {
            dir = saveRootDir;
        }
        // Called on whichever directory was chosen, so the returned path exists in both the Steam
        // and the fallback case.
        IoUtil.DirectoryCreate(dir);
        return dir;
    }

    /// <summary>
    /// Returns a directory path to contain the game save of a single user profile.
    /// </summary>
    public static string GetCreateSaveProfileDirPath(uint profileNumber)
    {
        // The prefix has no separator, so the number is joined to it; profile 2 gives
        // ".../Saves/Profile2/".
        string dir = GetCreateSaveDirPath() + StringEnum.GetStringValue(PathSegment.ProfilePrefix) + profileNumber + IoUtil.DirectorySeparator;
        IoUtil.DirectoryCreate(dir);
        return dir;
    }

    /// <summary>
    /// Returns the filename of a game save file.
    /// </summary>
    public static string GetSaveFilename(SaveType saveType)
    {
        return StringEnum.GetStringValue(saveType) + SaveFileExtension;
    }

    /// <summary>
    /// Returns a full path to a game save file (directory + filename).
    /// </summary>
    public static string GetSaveFilepath(uint profileNumber, SaveType saveType)
    {
        // Creates the profile directory as a side effect, but not the file itself.
        return GetCreateSaveProfileDirPath(profileNumber) + GetSaveFilename(saveType);
    }

    public static string GetRootDirPath()
    {
        string rootPath;
        // Only the listed OS X and Linux runtime platforms take the Mac/Linux layout; Windows
        // players, the Windows editor and any unlisted platform fall to the default.
        switch (Application.platform)
        {
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXDashboardPlayer:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.LinuxPlayer:
                rootPath = GetCreateRootDirPath(Platform.MacLinux);
                break;
            default:
                rootPath = GetCreateRootDirPath(Platform.Windows);
                break;
        }
        return rootPath;
    }

    static string GetCreateRootDirPath(Platform platform)
    {
        string documentsFolderPath;
        if (platform == Platform.MacLinux)
        {
            // The Mac/Linux root is the local application data folder plus the game's folder,
            // without the GameRoot segment.
            documentsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + IoUtil.DirectorySeparator + StringEnum.GetStringValue(PathSegment.ClandestineFolder) + IoUtil.DirectorySeparator;
        }
        else
        {
            // The Windows root is the Personal (documents) folder, then the GameRoot segment, then
            // the game's folder. Both layouts end with a separator, which callers rely on when
            // they append segments directly.
            documentsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                + IoUtil.DirectorySeparator + StringEnum.GetStringValue(PathSegment.GameRoot)
                + IoUtil.DirectorySeparator + StringEnum.GetStringValue(PathSegment.ClandestineFolder) + IoUtil.DirectorySeparator;
        }

        IoUtil.DirectoryCreate(documentsFolderPath);
        return documentsFolderPath;
    }

    public static string GetGUIDsPath()
    {
        // This path, like the log export path, sits directly under the Personal folder on every
        // platform rather than under the game root, and has no trailing separator.
        var dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + IoUtil.DirectorySeparator + StringEnum.GetStringValue(PathSegment.Guids);
        IoUtil.DirectoryCreate(dir);
        return dir;
    }

    public static string GetLogExportPath()
    {
        var dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + IoUtil.DirectorySeparator + StringEnum.GetStringValue(PathSegment.Logs);
        IoUtil.DirectoryCreate(dir);
        return dir;
    }

    public static string GetObjectivesSavePath()
    {
        // Built under Application.dataPath, so it is tied to the game's data location rather than
        // the user's folders.
        var dir = Application.dataPath + IoUtil.DirectorySeparator + StringEnum.GetStringValue(PathSegment.Scripts) + IoUtil.DirectorySeparator + StringEnum.GetStringValue(PathSegment.ObjectivesXMLs);
        IoUtil.DirectoryCreate(dir);
        return dir;
    }

    /// <summary>
    /// Gets or creates the directory for a setting file.  Returns the full file path.
    /// </summary>
    public static string GetCreateSettingsFilePath()
    {
        var baseGameDirPath = GetRootDirPath();
        var settingsFilePath = baseGameDirPath + IoUtil.DirectorySeparator + settingsFileName;
        // Only the containing directory is created; the settings file itself is left for the
        // caller to write.
        IoUtil.DirectoryCreate(baseGameDirPath);
        return settingsFilePath;
    }

    /// <summary>
    /// Gets or creates the directory for a control file.  Returns the full file path.
    /// </summary>
    public static string GetCreateControlsFilePath()
    {
        var baseGameDirPath = GetRootDirPath();
        var settingsFilePath = baseGameDirPath + IoUtil.DirectorySeparator + controlsFileName;
        // The same as the settings path: the root directory is ensured and the controls file name
        // is joined to it.
        IoUtil.DirectoryCreate(baseGameDirPath);
        return settingsFilePath;
    }
}
