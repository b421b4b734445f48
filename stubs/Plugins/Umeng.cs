// Stand-in for the Umeng analytics SDK (an analytics service): each call is only logged.
using UnityEngine;

namespace Umeng
{
	public static class Analytics
	{
		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			Debug.Log("Umeng analytics start, channel " + channelId);
		}
	}

	public static class GA
	{
		public static void StartLevel(string level) { Debug.Log("Umeng level " + level); }
	}
}
