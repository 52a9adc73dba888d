/*
 * Maps numbered profile folders in the save directory to display names and tracks which profile is
 * active. Every query rescans the save directory for folders named with the profile prefix plus a
 * number, then reads each folder's profile file for its name; only the current profile is cached.
 * CurrentProfile is resolved lazily from the number stored under LastPlayerProfile in PlayerPrefs,
 * falling back to the lowest-numbered profile. Creating, switching or deleting profiles updates it
 * and raises ProfileChanged.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using CodeBureau;

public static class ProfileManager
{
	public const string ProfileOverridePlayerPrefs = "ProfileOverride";

	/// <summary>
	/// A real, player profile is just a number, but we want that number to be loaded and translated 
	/// into something meaningful for the player representation (i.e. a profile (indexed, unique) name).
	/// 
	/// So this class is a blueprint for that presented profile info that would be valuable when dealing 
	/// with profiles in UIs.
	/// </summary>
	public class ProfileInfo
	{
		public ProfileInfo()
		{
			Name = "Unitialized";
			Number = 0;
		}

		public ProfileInfo(uint profileNumber, string profileName)
		{
			Name = profileName;
			Number = profileNumber;
		}

		public uint Number { get; private set; }
		public string Name { get; private set; }

		/// <summary>
		/// Mutates this instance in place, so every holder of the CurrentProfile object sees the
		/// switch. If the folder or file is missing, the name becomes "Not found", yet the number
		/// is still stored and the event still fires.
		/// </summary>
		public void ChangeToOtherProfile(uint newProfileNr)
		{
			Number = newProfileNr;
			Name = GetProfileName(newProfileNr);

			// when changing a number of the profile loaded, remember it in the player prefs as well
			PlayerPrefs.SetInt("LastPlayerProfile", (int)newProfileNr);

			if (ProfileChanged != null)
			{
				ProfileManager.ProfileChanged(this);
			}
		}
	}

    public delegate void ProfileChangedHandler(ProfileInfo newProfile);

    public static event ProfileChangedHandler ProfileChanged;

	/// <summary>
	/// The first read resolves the profile and raises ProfileChanged. currentProfile is assigned
	/// before the event fires, so a handler reading CurrentProfile gets the cached value instead of
	/// recursing.
	/// </summary>
	public static ProfileInfo CurrentProfile
	{
		get
		{
			if (currentProfile == null)
			{
				List<ProfileInfo> profilesInfo = GetAllProfilesInfo();

				if (PlayerPrefs.HasKey("LastPlayerProfile"))
				{
					uint lastProfId = (uint) PlayerPrefs.GetInt("LastPlayerProfile");
					ProfileManager.ProfileInfo lastProf = profilesInfo.FirstOrDefault(prof => prof.Number == lastProfId);

                    // only if the profile was found
                    if (lastProf != null)
						currentProfile = lastProf;
				}

				// this could've been loaded from PP, but the profile could've been erased. Or the loading was flawed.
				if (currentProfile == null)
				{
					// GetAllProfilesInfo sorts ascending, so this is the lowest number. With
					// folders 2 and 7 and a stored, deleted 5, profile 2 is chosen.
					ProfileInfo firstProfile = profilesInfo.FirstOrDefault();

					// in case profile with the last id doesn't exist, we'll load the first profile (with the lowest number)
					if (firstProfile != null)
						currentProfile = new ProfileInfo(firstProfile.Number, firstProfile.Name);
					else
					{
						Debug.LogError("No profile exists? How so?");
						currentProfile = new ProfileInfo();
					}
				}

				// if the current profile was there already, we wouldn't come down to this point, and the event wouldn't be fired
				// but here we have a new current profile, so we fire the event to let hte throng now!
				if (ProfileChanged != null)
					ProfileChanged(currentProfile);
			}

			return currentProfile;
		}
	}

	private static ProfileInfo currentProfile;

	
	/// <summary> 
	/// Create a new profile with the next available profile number, and return its ProfileInfo representation
	/// </summary>
	public static ProfileInfo CreateNewProfile(string newName)
	{
		// Only allocates a number and pairs it with the name. No folder is made and the name is
		// not validated, so two calls before anything is written return the same number.
		uint newProfNumber = GetNextAvailableProfileNumber();

		return new ProfileInfo(newProfNumber, newName);
	}


	/// <summary>
	/// Pick up the highest profile nr and return it + 1
	/// </summary>
	public static uint GetNextAvailableProfileNumber()
	{
		HashSet<uint> profilesExistingNumbers = GetExistingProfileNumbers();

		uint newProfNumber = 0;
		if (profilesExistingNumbers.Count > 0)
		{
			// Gaps are not reused: existing numbers {0, 2, 5} give 6, and an empty save directory
			// gives 0.
			var everythingMax = profilesExistingNumbers.Max();
			newProfNumber = everythingMax + 1;
		}

		return newProfNumber;
	}


	/// <summary>
	/// Creates a new profile, and sets it as the current profile.
	/// </summary>
	/// <returns>whether profile changed successfuly</returns>
	public static bool CreateNewCurrentProfile(string newName)
	{
		// Validation rescans the disk. On success the new profile becomes current and the event
		// fires; unlike ChangeToOtherProfile, nothing is written to PlayerPrefs here.
		if (IsProfileNameValid(newName))
		{
			ProfileInfo newProfile = CreateNewProfile(newName);

			currentProfile = newProfile;

			if (ProfileChanged != null)
				ProfileChanged(currentProfile);

			return true;
		}
		else
		{
			Debug.LogError("Can't create a profile with invalid name");
			return false;
		}
	}


	/// <summary>
	/// Returns a list of all available profile and their names in an
	/// index sorted order.
	/// </summary>
	public static List<ProfileInfo> GetAllProfilesInfo()
	{
		List<ProfileInfo> profilesInfo = new List<ProfileInfo>();

		HashSet<uint> existingProfilesNumbers = GetExistingProfileNumbers();

		foreach (uint profileNumber in existingProfilesNumbers)
		{
			ProfileSaveData saveData;
			// here we want the actual profile folder name to be registered -> do not get a "save-version" of that folder name
			
			if (IoUtil.DeserializeFromBinaryFile<ProfileSaveData>(
			  GamePaths.GetSaveFilepath(profileNumber, GamePaths.SaveType.Profile), out saveData, true))
			{
				// Profiles whose file fails to read are skipped without logging, so the result can
				// be shorter than the number of profile folders.
				profilesInfo.Add(new ProfileInfo(profileNumber, saveData.profileName));
			}
		}
		
		// sort by profile number
		profilesInfo.Sort((x, y) => x.Number.CompareTo(y.Number));
		return profilesInfo;
	}

	public static int GetProfileCount()
	{
		return GetAllProfilesInfo().Count;
	}

	/// <summary>
	/// Returns the name of the profile of this profileNumber.
	/// </summary>
	public static string GetProfileName(uint profileNumberToLookup)
	{
		HashSet<uint> profileExistingNumbers = GetExistingProfileNumbers();

		if (profileExistingNumbers.Contains(profileNumberToLookup))
		{
			ProfileSaveData saveData;
			if (IoUtil.DeserializeFromBinaryFile<ProfileSaveData>(
				GamePaths.GetSaveFilepath(profileNumberToLookup, GamePaths.SaveType.Profile), out saveData, true))
			{
				return saveData.profileName;
			} else
			{
				Debug.LogError("Problem reading profile name with nr. " + profileNumberToLookup);
			}
		} else
		{
			Debug.LogError("Problem finding profile name with nr. " + profileNumberToLookup);
		}

		return "Not found";
	}

	/// <summary>
	/// Returns the profile number of this profileNameToLookup.
	/// </summary>
	public static uint GetProfileNumber(string profileNameToLookup)
	{
		HashSet<uint> profileExistingNumbers = GetExistingProfileNumbers();

		foreach (uint profileNumber in profileExistingNumbers)
		{
			ProfileSaveData saveData;

			// do not get the save version of this profile here
			// we're searching in our actual profile names
			if (IoUtil.DeserializeFromBinaryFile<ProfileSaveData>(
			  GamePaths.GetSaveFilepath(profileNumber, GamePaths.SaveType.Profile), out saveData, true))
			{
				// Exact, case-sensitive comparison. If two profiles share a name, the first one
				// the HashSet enumerates wins.
				if (saveData.profileName == profileNameToLookup)
					return profileNumber;
			}
		}

		Debug.LogError("Problem looking up profile nr. with name " + profileNameToLookup);
		// 0 is also a valid profile number, so the result alone can't tell a miss from profile 0.
		return 0;
	}

	/// <summary>
	/// A null candidate throws at Trim. Otherwise the trimmed name must be non-empty, the untrimmed
	/// length at most 18, and the trimmed name must not exactly equal an existing name. "  Ann  "
	/// passes at length 7 and is compared as "Ann".
	/// </summary>
	public static bool IsProfileNameValid(string profileNameCandidate)
	{
		List<ProfileInfo> allProfilesInfo = GetAllProfilesInfo();
		IEnumerable<string> allProfileNames = allProfilesInfo.Select(profile => profile.Name);

		// A profile name can't be the empty string or whitespace
		return profileNameCandidate.Trim().Length > 0
		       && profileNameCandidate.Length <= 18
			   && !allProfileNames.Contains(profileNameCandidate.Trim());
	}


	/// <summary>
	/// Returns the current profiles on disk. This assumes that the save directory
	/// is completely owned by the ProfileManager, so all directories in that folder
	/// represents a profile.
	/// </summary>
	private static HashSet<uint> GetExistingProfileNumbers()
	{
		HashSet<uint> result = new HashSet<uint>();

		DirectoryInfo[] directories = IoUtil.GetDirectoriesAt(GamePaths.GetCreateSaveDirPath());

		for (int i = 0; i < directories.Length; i++)
		{
			// we only want the profile prefaced folders
			if (!directories[i].Name.StartsWith(StringEnum.GetStringValue(GamePaths.PathSegment.ProfilePrefix)))
				continue;

			// The text after the prefix must parse as Int32. Folders ending in 01 and in 1 both
			// parse to 1, so the second one enumerated is reported as a duplicate.
			string onlyLastFolder = directories[i].Name.Substring(StringEnum.GetStringValue(GamePaths.PathSegment.ProfilePrefix).Length);

			int parsedResult;
			if (!Int32.TryParse(onlyLastFolder, out parsedResult))
			{
				// this would mean that the folder name was damaged somehow
				Debug.LogError("There is a profile folder with a wrong name, how's that? The culprit is: "
				               + directories[i] + "/" + onlyLastFolder);
			} else if (!result.Add((uint) parsedResult))
			{
				Debug.LogError("Are there two folders with the same name? The name is " + directories[i]);
			}
		}

		return result;
	}

	/// <summary>
	/// Erase a profile in this PP folder: this means the whole subdirectory is erased.
	/// </summary>
	public static bool DeleteProfile(uint profileId)
	{
		IoUtil.DirectoryDelete(GamePaths.GetCreateSaveProfileDirPath(profileId));

		// Without the key this reads 0, so deleting profile 0 also enters the switch branch.
		uint PPProfileId = (uint)PlayerPrefs.GetInt("LastPlayerProfile", 0);

		if (PPProfileId == profileId || CurrentProfile.Number == profileId)
		{
			// Switches to the highest-numbered remaining profile, the last one after sorting:
			// deleting current 1 from {0, 1, 3} moves to 3.
			List<ProfileInfo> allProfiles = GetAllProfilesInfo();
			int allProfileCount = allProfiles.Count;

			if (allProfileCount > 0)
			{
                // if we deleted the current profile, we need to forcibly reload a profile into play
				CurrentProfile.ChangeToOtherProfile(allProfiles[allProfileCount - 1].Number);
				return true;
			}
		}

		// Returns false both when the deleted profile was not current and when no profile remains,
		// even though the folder was deleted. In the latter case currentProfile keeps the deleted
		// number.
		return false;
	}
}
