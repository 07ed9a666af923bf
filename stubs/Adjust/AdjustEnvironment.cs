// Stand-in for the Adjust SDK's AdjustEnvironment enum: the one type the project's own
// AdjustEnvironmentExtension (002_SimpleJSON/src/com/adjust/sdk) needs.
namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}
}
