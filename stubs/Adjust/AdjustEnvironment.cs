// Stand-in for the Adjust SDK's AdjustEnvironment enum: the one type the project's own
// AdjustEnvironmentExtension (src/com/adjust/sdk) needs.
namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}
}
