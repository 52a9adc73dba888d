/// <summary>
/// A part of the game state that SaveManager writes into and restores from the mission save.
/// </summary>
public interface ISaveMissionData
{
	void SaveData(ref MissionSaveData data);
	void LoadData(MissionSaveData data);
}
