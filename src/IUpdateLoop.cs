/// <summary>
/// A tool MissionControllerManager updates each frame while it is registered with
/// AddUpdateFunction.
/// </summary>
public interface IUpdateLoop
{
	void UpdateLoop();
}
