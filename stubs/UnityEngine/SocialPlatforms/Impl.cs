// Stand-in for Unity's plain social records (UnityEngine.SocialPlatforms.Impl): the local user, an achievement, a score.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	/// <summary>A user that signs in at once, under the name its platform gives it.</summary>
	public class LocalUser : ILocalUser
	{
		readonly string name;

		public LocalUser(string userName)
		{
			name = userName;
		}

		public string id { get { return "local-user"; } }
		public string userName { get { return name; } }
		public bool authenticated { get; set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null)
				callback(true);
		}
	}

	public class Achievement : IAchievement
	{
		public string id { get; private set; }
		public double percentCompleted { get; private set; }

		public Achievement(string id, double percentCompleted)
		{
			this.id = id;
			this.percentCompleted = percentCompleted;
		}
	}

	public class Score : IScore
	{
		public long value { get; private set; }
		public string userID { get; private set; }

		public Score(long value, string userID)
		{
			this.value = value;
			this.userID = userID;
		}
	}
}
