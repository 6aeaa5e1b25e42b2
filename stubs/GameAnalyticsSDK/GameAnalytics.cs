// Stand-in for the GameAnalytics SDK: records the design events it is sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public class GameAnalytics
	{
		/// <summary>Host side: the design event ids sent, in order.</summary>
		public static readonly List<string> SentEvents = new List<string>();

		public static void NewDesignEvent(string eventName)
		{
			SentEvents.Add(eventName);
		}
	}
}
