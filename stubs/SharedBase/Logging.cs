// Stand-in for the maker's shared logging library (SharedBase), which is not available here.
// It keeps only the call the library makes, and records each message through
// System.Diagnostics.Trace.
using System.Diagnostics;

namespace SharedBase
{
	public static class Logging
	{
		public static void LogError(string message)
		{
			Trace.TraceError(message);
		}
	}
}
