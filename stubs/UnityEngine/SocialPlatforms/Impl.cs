// Stand-in for Unity's plain social records (UnityEngine.SocialPlatforms.Impl): the local user, an achievement, a score.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	/// <summary>A user that signs in at once; id and userName are plain values the host may set.</summary>
	public class LocalUser : ILocalUser
	{
		public const string DefaultId = "local-user";
		public const string DefaultUserName = "Local Player";

		public string id { get; set; }
		public string userName { get; set; }
		public bool authenticated { get; set; }

		public LocalUser()
		{
			id = DefaultId;
			userName = DefaultUserName;
		}

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null)
				callback(true);
		}
	}

	public class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }

		public Achievement(string id, double percentCompleted)
		{
			this.id = id;
			this.percentCompleted = percentCompleted;
		}
	}

	public class Score : IScore
	{
		public string leaderboardID { get; set; }
		public long value { get; set; }

		public Score(string leaderboardID, long value)
		{
			this.leaderboardID = leaderboardID;
			this.value = value;
		}
	}
}
