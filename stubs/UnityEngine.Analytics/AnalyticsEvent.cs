// Stand-in for UnityEngine.Analytics' AnalyticsEvent (analytics reporting): there is no analytics service here, so the
// events are accepted and dropped.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0,
	}

	public static class AnalyticsEvent
	{
		public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null)
		{
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult LevelStart(string levelName, IDictionary<string, object> eventData = null)
		{
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult LevelComplete(string levelName, IDictionary<string, object> eventData = null)
		{
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult LevelQuit(string levelName, IDictionary<string, object> eventData = null)
		{
			return AnalyticsResult.Ok;
		}
	}
}
