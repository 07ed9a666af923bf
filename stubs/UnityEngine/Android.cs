// Stand-in for Unity's Android bridge (AndroidJNI, AndroidJNIHelper, AndroidJavaClass,
// AndroidJavaObject, jvalue) and Handheld. There is no Android runtime here: every JNI call
// throws, as it does off-device, and the activity indicator only logs.
using System;

namespace UnityEngine
{
	public struct jvalue { }

	public static class AndroidJNI
	{
		private static Exception NoRuntime() { return new InvalidOperationException("No Android runtime: JNI is not available here."); }
		public static IntPtr FindClass(string name) { throw NoRuntime(); }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NoRuntime(); }
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NoRuntime(); }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { throw new InvalidOperationException("No Android runtime: JNI is not available here."); }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className) { throw new InvalidOperationException("No Android runtime: " + className + " is not available here."); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Handheld
	{
		public static void StartActivityIndicator() { Debug.Log("Handheld: activity indicator on"); }
		public static void StopActivityIndicator() { Debug.Log("Handheld: activity indicator off"); }
	}
}
