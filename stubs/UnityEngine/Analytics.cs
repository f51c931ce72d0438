// Stand-in for Unity Analytics (UnityEngine.Analytics): the host engine is not on this machine; only what the game calls.
// Nothing is sent anywhere: every call is accepted and reports Ok.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.Ok; }

		public static AnalyticsResult SetUserId(string userId) { return AnalyticsResult.Ok; }

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) { return AnalyticsResult.Ok; }
	}
}
