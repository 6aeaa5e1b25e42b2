/*
 * Keeps per-user leaderboard scores in memory, in an XML file under the persistent data path, and
 * in the platform's Social API. Initialize runs once. It clones the templates in AllLeaderboards
 * into a dictionary keyed by board id, overwrites their scores from the user's saved file (or
 * writes that file if missing), then raises any local score that is below the user's remote one.
 * TriggerEvent routes game events to matching boards, which update and report their scores. Save
 * writes the current scores back to the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Common.IO;
using Zalvitor;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

public class LeaderboardData
{
    public string id;
    public long score;
    public string param;

    public LeaderboardManager.LeaderboardEvent aEvent;

    public LeaderboardData()
    {
    }

    public LeaderboardData(string id, LeaderboardManager.LeaderboardEvent aEvent, long score, string param = "")
    {
        this.id = id;
        this.score = score;
        this.aEvent = aEvent;
        this.param = param;
    }

    public void HandleEvent(long data)
    {
        // Stars boards receive a total and take it as is; other boards receive an increment, e.g.
        // score 10 with data 1 becomes 11.
        if (aEvent == LeaderboardManager.LeaderboardEvent.EStarsGranted)
        {
            score = data;
        }
        else
        {
            score += data;
        }

        ReportScore();
    }

    public LeaderboardData Clone()
    {
        return new LeaderboardData(id, aEvent, score, param);
    }

    public void ReportScore()
    {
        // Offline changes are not queued; the next report made while online sends the whole
        // current score.
        if (Game.Instance.CloudService.currentNetworkState != CloudService.NetworkState.EOnline)
        {
            return;
        }

        Social.ReportScore(score, id, (success) => { });
    }
}

public class LeaderboardManager
{

    public enum LeaderboardEvent
    {
        ENone = -1,
        ETrajectileKicked,
        EObjectCompleted,
        EExerciseRep,
        EStarsGranted
    }

    private bool initialized = false;

    /// <summary>
    /// These are templates only: Initialize works on clones, so these entries keep score 0. The
    /// three EExerciseRep boards differ only by param.
    /// </summary>
    public readonly IEnumerable<LeaderboardData> AllLeaderboards = new List<LeaderboardData>
    {
        new LeaderboardData("YOUR_LEADERBOARD_ID_STARS", LeaderboardEvent.EStarsGranted, 0, string.Empty),
        new LeaderboardData("YOUR_LEADERBOARD_ID_KICKS", LeaderboardEvent.ETrajectileKicked, 0, string.Empty),
        new LeaderboardData("YOUR_LEADERBOARD_ID_OBJECTS", LeaderboardEvent.EObjectCompleted, 0, string.Empty),
        new LeaderboardData("YOUR_LEADERBOARD_ID_PUSHUP", LeaderboardEvent.EExerciseRep, 0, "Push-up"),
        new LeaderboardData("YOUR_LEADERBOARD_ID_SITUP", LeaderboardEvent.EExerciseRep, 0, "Sit-up"),
        new LeaderboardData("YOUR_LEADERBOARD_ID_KEEPIEUPPIE", LeaderboardEvent.EExerciseRep, 0, "Keepie Uppie"),
    };

    private Dictionary<string, LeaderboardData> leaderboardDataList = new Dictionary<string, LeaderboardData>();

    private void LoadLocalLeaderboards()
    {
        foreach (var item in AllLeaderboards)
        {
            var clonedItem = item.Clone();
            // Add throws if two templates share an id, and would throw on a second run, which the
            // initialized flag prevents.
            leaderboardDataList.Add(clonedItem.id, clonedItem);
        }

        // One file per user id, so each user keeps a separate set of scores.
        string file = Application.persistentDataPath + "/" + Game.Instance.LatestUserInfo.UserId + "_lbs.dat";
        if (File.Exists(file))
        {
            var data = FileHandle.ReadAllBytes(file);
            UTF8Encoding encoding = new UTF8Encoding(true);
            string dataStr = encoding.GetString(data);

            this.MergeLocalLeaderboards(dataStr);
        }
        else
        {
            // With no file yet, the fresh zero scores are written so later loads find a file.
            this.SaveLocalLeaderboards(file);
        }
    }

    private void SaveLocalLeaderboards(string filePath)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<Leaderboards></Leaderboards>");
        XmlElement root = doc.DocumentElement;

        foreach (var item in this.leaderboardDataList)
        {
            // Each board becomes a Leaderboard element with Id, Score and Event attributes; param
            // is not stored, since boards are matched back by Id alone.
            XmlNode node = doc.CreateNode(XmlNodeType.Element, "Leaderboard", string.Empty);
            Util.WriteAttribute(doc, node, "Id", item.Value.id);
            Util.WriteAttribute(doc, node, "Score", item.Value.score);
            Util.WriteAttribute(doc, node, "Event", (int)item.Value.aEvent);

            root.AppendChild(node);
        }

        var encoding = new UTF8Encoding(true);
        var data = encoding.GetBytes(doc.OuterXml);
        FileHandle.WriteAllBytes(filePath, data);
    }

    public void Save()
    {
        string file = Application.persistentDataPath + "/" + Game.Instance.LatestUserInfo.UserId + "_lbs.dat";
        this.SaveLocalLeaderboards(file);
    }

    public void Initialize()
    {
        if (this.initialized)
        {
            return;
        }

        // The flag is set before loading, so a load that throws is still not retried.
        this.initialized = true;
        // Local scores load first so remote scores are compared against saved values rather than
        // zero.
        this.LoadLocalLeaderboards();
        this.LoadLeaderboards();
    }

    private void MergeLocalLeaderboards(string data)
    {
        XmlDocument doc = new XmlDocument();
        // With no resolver, external entities or DTDs referenced by the file are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml(data);

        XmlNodeList leaderboardsNodeList = doc.GetElementsByTagName("Leaderboards");

        foreach (XmlNode leaderboardsNode in leaderboardsNodeList)
        {
            XmlNodeList leaderboardNodes = leaderboardsNode.ChildNodes;
            foreach (XmlNode leaderboardNode in leaderboardNodes)
            {
                string id = Util.ReadAttribute(leaderboardNode, "Id", string.Empty);
                long score = Util.ReadAttribute(leaderboardNode, "Score", 0);

                // Entries with an empty or unknown Id are skipped, so boards no longer in
                // AllLeaderboards drop out and new ones keep 0; Event is not read back.
                if (!string.IsNullOrEmpty(id) && this.leaderboardDataList.ContainsKey(id))
                {
                    this.leaderboardDataList[id].score = score;
                }
            }
        }
    }

    void LoadLeaderboards()
    {
        // Loading is skipped only when the service is offline and the user is also not
        // authenticated; either one alone is enough to proceed.
        if (
            Game.Instance.CloudService.currentNetworkState != CloudService.NetworkState.EOnline
            && !Social.localUser.authenticated
            )
        {
            return;
        }

        foreach (var kvp in this.leaderboardDataList)
        {
            // LoadScores answers asynchronously, so scores may rise after Initialize returns; the
            // raised value reaches the file only on a later Save.
            Social.LoadScores(kvp.Value.id, (scores) =>
            {
                if (scores.Length > 0)
                {
                    foreach (IScore score in scores)
                    {
                        // The board holds every player's scores: only the first of the local
                        // user's own is checked, and the local value rises to it but never drops.
                        if (score.userID != Social.localUser.id)
                        {
                            continue;
                        }

                        if (score.value > kvp.Value.score)
                        {
                            kvp.Value.score = score.value;
                        }

                        break;
                    }
                }
            });
        }
    }

    /// <summary>
    /// The default score of 1 counts one occurrence. The default empty param matches only boards
    /// with an empty param, so reps must name the exercise: TriggerEvent(EExerciseRep, 1, "Sit-up")
    /// adds 1 to that board alone.
    /// </summary>
    public void TriggerEvent(LeaderboardEvent aEvent, long score = 1, string param = "")
    {
        foreach (var kvp in this.leaderboardDataList)
        {
            if (kvp.Value.aEvent == aEvent && kvp.Value.param == param)
            {
                kvp.Value.HandleEvent(score);
            }
        }
    }
}
