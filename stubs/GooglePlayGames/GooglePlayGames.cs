// Stand-in for the Google Play Games sign-in plugin. There is no Play Games service here, so
// sign-in never succeeds: Authenticate calls back false and GetServerAuthCode calls back with a
// failure code and no code.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform instance;
		private static PlayGamesClientConfiguration configuration;

		private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null) {
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration config)
		{
			configuration = config;
			instance = new PlayGamesPlatform();
		}

		/// <summary>
		/// Unlike the plugin, whose Activate also makes this platform Social.Active, this stub only
		/// returns the shared instance and leaves Social.Active as it was.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }

		public void Authenticate(Action<bool> callback)
		{
			user.Authenticate(callback);
		}

		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
		{
			callback(CommonStatusCodes.SignInRequired, null);
		}
	}

	// The signed-in player: never authenticated here.
	public class PlayGamesLocalUser : ILocalUser
	{
		public string id { get { return string.Empty; } }

		public string userName { get { return string.Empty; } }

		public bool authenticated { get { return false; } }

		public void Authenticate(Action<bool> callback)
		{
			callback(false);
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		Success,
		SignInRequired
	}

	public class PlayGamesClientConfiguration
	{
		private readonly List<string> scopes;

		private PlayGamesClientConfiguration(List<string> scopes)
		{
			this.scopes = scopes;
		}

		public class Builder
		{
			private readonly List<string> scopes = new List<string>();

			public Builder AddOauthScope(string scope)
			{
				scopes.Add(scope);
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(new List<string>(scopes));
			}
		}
	}
}
