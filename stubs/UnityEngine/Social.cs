// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the host engine is not on this machine; only what the game calls.
// There is no platform service here: the local user is never authenticated.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser local = new LocalUser();

		public static ILocalUser localUser { get { return local; } }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	/// <summary>A user no service knows: authentication always fails (the callback gets false at once).</summary>
	class LocalUser : ILocalUser
	{
		public string id { get { return ""; } }
		public string userName { get { return ""; } }
		public bool authenticated { get { return false; } }
		public void Authenticate(Action<bool> callback) { callback(false); }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>Only here so the namespace exists: the game imports it but uses nothing from it.</summary>
	public class GameCenterPlatform
	{
	}
}
