// Stand-in for VoxelBusters.NativePlugins' sharing result enum, eShareResult: the only sharing
// type the project names (PlatformUtils.FinishedSharing).
namespace VoxelBusters.NativePlugins
{
	public enum eShareResult
	{
		CLOSED
	}
}
