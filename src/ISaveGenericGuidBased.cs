using System.Text;

/// <summary>
/// A scene object that SaveManager saves by its GUID: GetSaveData gives its entry (SaveManager
/// appends the GUID), LoadData restores the entry whose GUID matches.
/// </summary>
public interface ISaveGenericGuidBased
{
	StringBuilder GetSaveData();
	void LoadData(SaveDictionary saveDictionary, GameVersion gameVersion);
}
