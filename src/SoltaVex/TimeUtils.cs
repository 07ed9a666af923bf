using System;

namespace SoltaVex
{
	public class TimeUtils
	{
		public TimeUtils ()
		{
		}

		/// <summary>
		/// Both methods count from the Unix epoch, 1970-01-01 00:00 UTC; the cast truncates
		/// fractions.
		/// </summary>
		public static long GetUnixTimeStampInSeconds()
		{
			DateTime unixStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime utcNow = DateTime.UtcNow;
			return (long) (utcNow - unixStartTime).TotalSeconds;
		}

		public static long GetUnixTimeStampInMilliseconds()
		{
			DateTime unixStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime utcNow = DateTime.UtcNow;
			return (long) (utcNow - unixStartTime).TotalMilliseconds;
		}
	}
}
