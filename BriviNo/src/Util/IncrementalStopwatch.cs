using System;
using System.Diagnostics;

namespace BriviNo.Util
{
	/// <summary>
	/// A stopwatch for trace lines: each Increment tells the time since the start and since the
	/// previous Increment.
	/// </summary>
	public class IncrementalStopwatch
	{
		private readonly Stopwatch Stopwatch = new Stopwatch();
		private TimeSpan Last;

		public void Restart()
		{
			Last = TimeSpan.Zero;
			Stopwatch.Restart();
		}

		/// <summary>
		/// Printed as "total ms (+ms since the previous Increment)".
		/// </summary>
		public string Increment()
		{
			TimeSpan now = Stopwatch.Elapsed;
			TimeSpan delta = now - Last;
			Last = now;
			return $"{now.TotalMilliseconds:F0} ms (+{delta.TotalMilliseconds:F0})";
		}
	}
}
