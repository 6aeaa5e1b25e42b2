// Stand-in for Unity's Local social platform: a local user, and the achievements and scores reported to it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Reports and loads need a signed-in user: without one a report calls back false and keeps
	/// nothing, and a load calls back with an empty array.
	/// </summary>
	public class Local : ISocialPlatform
	{
		readonly LocalUser user;

		/// <summary>Unity's local platform signs its user in as "Lerpz", the name the game checks for.</summary>
		public Local() : this("Lerpz")
		{
		}

		protected Local(string userName)
		{
			user = new LocalUser(userName);
		}

		/// <summary>Host side: achievement id to percentCompleted, as reported.</summary>
		public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

		/// <summary>Host side: leaderboard id to the scores reported to it, in report order.</summary>
		public readonly Dictionary<string, List<long>> Scores = new Dictionary<string, List<long>>();

		public ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>Host side: forgets what was reported and signs the user out.</summary>
		public virtual void Reset()
		{
			Achievements.Clear();
			Scores.Clear();
			user.authenticated = false;
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok)
				Achievements[achievementID] = progress;
			if (callback != null)
				callback(ok);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] result = new IAchievement[0];
			if (user.authenticated)
				result = Achievements.Select(a => (IAchievement)new Achievement(a.Key, a.Value)).ToArray();
			if (callback != null)
				callback(result);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok) {
				List<long> list;
				if (!Scores.TryGetValue(board, out list)) {
					list = new List<long>();
					Scores[board] = list;
				}
				list.Add(score);
			}
			if (callback != null)
				callback(ok);
		}

		/// <summary>The board's scores in rank order, the highest first, all the user's own.</summary>
		public void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			IScore[] result = new IScore[0];
			List<long> list;
			if (user.authenticated && Scores.TryGetValue(leaderboardID, out list))
				result = list.OrderByDescending(v => v).Select(v => (IScore)new Score(v, user.id)).ToArray();
			if (callback != null)
				callback(result);
		}

		public void ShowAchievementsUI()
		{
		}

		public void ShowLeaderboardUI()
		{
		}
	}
}
