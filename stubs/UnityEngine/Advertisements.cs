// Stand-in for Unity Ads (UnityEngine.Advertisements): the host engine is not on this machine; only what the game calls.
// No ad is ever ready and Show reports Failed, unless a test sets AdvertisementTestHooks.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool IsReady() { return AdvertisementTestHooks.ready; }

		/// <summary>Reports at once through options.resultCallback: Failed when no ad is ready, else AdvertisementTestHooks.showResult.</summary>
		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = AdvertisementTestHooks.ready ? AdvertisementTestHooks.showResult : ShowResult.Failed;
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}
	}

	/// <summary>
	/// TEST-ONLY: nothing in the game or the engine stand-in sets these. A test sets ready to make
	/// an ad available and showResult to choose how the shown ad ends.
	/// </summary>
	public static class AdvertisementTestHooks
	{
		public static bool ready;
		public static ShowResult showResult = ShowResult.Finished;
	}
}
