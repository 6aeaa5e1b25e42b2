// Stand-in for the Google Play Games plugin's platform: Unity's local platform plus incremental achievements.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		static PlayGamesPlatform instance;

		public static bool DebugLogEnabled { get; set; }

		PlayGamesPlatform() : base("Local Player")
		{
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform();
				return instance;
			}
		}

		/// <summary>Makes this platform Social.Active.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		/// <summary>Host side: achievement id to the steps incremented so far.</summary>
		public readonly Dictionary<string, int> IncrementedSteps = new Dictionary<string, int>();

		/// <summary>Needs a signed-in user, as the other reports do.</summary>
		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			bool ok = localUser.authenticated;
			if (ok) {
				int current;
				IncrementedSteps.TryGetValue(achievementID, out current);
				IncrementedSteps[achievementID] = current + steps;
			}
			if (callback != null)
				callback(ok);
		}

		public override void Reset()
		{
			base.Reset();
			IncrementedSteps.Clear();
		}
	}
}
