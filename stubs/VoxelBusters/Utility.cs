// Stand-in for VoxelBusters.Utility's string helper GetPrintableString, and for the
// VoxelBusters.NativePlugins.DemoApp namespace that PlatformUtils names in a using directive.
namespace VoxelBusters.Utility
{
	public static class StringExtensions
	{
		/// <summary>The string itself, or "NULL" for null: for log lines.</summary>
		public static string GetPrintableString(this string value)
		{
			return value == null ? "NULL" : value;
		}
	}
}

namespace VoxelBusters.NativePlugins.DemoApp
{
	// The plugin's demo scenes live here; the project uses none of them, only the namespace.
	internal static class DemoAppNamespace { }
}
