using System;

namespace DorvaDex.AbstractManagers
{
	/// <summary>
	/// The server's clock as Unix time in whole seconds: the local UTC clock plus the offset taken
	/// from the last server reply that carried a time (see AbstractManagers.DispatchAPIResponse).
	/// Before any reply it is the local UTC clock.
	/// </summary>
	public static class GameTime {
		private static long offset;

		public static long seconds {
			get { return LocalSeconds + offset; }
		}

		/// <summary>
		/// Makes seconds read serverSeconds now, and run on from there with the local clock.
		/// </summary>
		public static void SetServerTime(long serverSeconds) {
			offset = serverSeconds - LocalSeconds;
		}

		private static long LocalSeconds {
			get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}
	}
}
