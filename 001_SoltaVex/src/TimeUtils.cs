using System;

namespace SoltaVex
{
	public class TimeUtils
	{
		public TimeUtils ()
		{
		}

		/// <summary>
		/// Both methods use the same base time, so seconds and milliseconds agree; the cast
		/// truncates fractions.
		/// </summary>
		public static long GetUnixTimeStampInSeconds()
		{
			DateTime unixStartTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
			DateTime utcNow = DateTime.UtcNow;
			return (long) (utcNow - unixStartTime).TotalSeconds;
		}

		public static long GetUnixTimeStampInMilliseconds()
		{
			DateTime unixStartTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
			DateTime utcNow = DateTime.UtcNow;
			return (long) (utcNow - unixStartTime).TotalMilliseconds;
		}
	}
}
