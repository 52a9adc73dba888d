// Stand-in for the Behave debugger: the scripts call Update each frame; there is no debugger window to refresh here.
namespace Behave.Debugger
{
	public static class Debugging
	{
		public static void Update()
		{
		}
	}
}
