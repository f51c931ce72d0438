/*
 * Gives a static Parse entry point that hands the text straight to JSONNode.Parse.
 */
using UnityEngine;
using UTNotifications;

namespace UTNotifications

{
	public static class JSON{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
