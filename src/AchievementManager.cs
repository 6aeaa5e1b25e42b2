/*
 * Keeps a per-user copy of the game's achievements by combining a local XML save with the
 * achievement state reported through Social, and advances them from gameplay events. Initialize
 * clones the fixed AllAchievements table into a dictionary keyed by id. It then overlays progress
 * from the user's _achs.dat file, or writes a fresh file if none exists. Finally it asks Social
 * for reported achievements and lets each matching entry sync itself. TriggerEvent hands an event
 * to every unfinished entry with the same event and parameter, and progress reaches disk only when
 * Save is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using System.IO;
using System.Xml;
using Zalvitor;

public class AchievementManager
{
    public enum AchievementType
    {
        // increasing achievements
        EIncremental,
        // one shots achievements
        ESingleshot
    };


    /// <summary>
    /// Events are stored as integers in the Event attribute of the save file, so the explicit
    /// numbering fixes what existing files mean; ENone is the fallback when that attribute is
    /// missing.
    /// </summary>
    public enum AchievementEvent
    {
        ENone = -1,
        // incremental achievements ids
        ETrajectileKicked = 0,
        EObjectCompleted,
        ETaskCompleted,//10-50
        ELevelCompleted,
        EDayCompleted,
        EChallengeCompleted,
        EExerciseRep,
    };

    /// <summary>
    /// Live, mutable copies of AllAchievements keyed by platform id. Dictionary.Add throws on a
    /// repeated key, so every id in the table must be unique.
    /// </summary>
    private Dictionary<string, AchievementData> achievementDataList = new Dictionary<string, AchievementData>();

    // achievement ids from google play console
    public readonly IEnumerable<AchievementData> AllAchievements = new List<AchievementData>
    {
        new AchievementData("CgkIx4fOz-IbEAIQBg", AchievementType.ESingleshot,    AchievementEvent.ELevelCompleted,       0,  "Tutorial"),
        new AchievementData("CgkIx4fOz-IbEAIQAQ", AchievementType.ESingleshot,    AchievementEvent.EDayCompleted,         1),
        new AchievementData("CgkIx4fOz-IbEAIQAg", AchievementType.ESingleshot,    AchievementEvent.ELevelCompleted,       0,  "Playground"),
        new AchievementData("CgkIx4fOz-IbEAIQAw", AchievementType.ESingleshot,    AchievementEvent.ELevelCompleted,       0,  "Street"),
        new AchievementData("CgkIx4fOz-IbEAIQBA", AchievementType.ESingleshot,    AchievementEvent.ELevelCompleted,       0,  "Stadium"),
        new AchievementData("CgkIx4fOz-IbEAIQBQ", AchievementType.ESingleshot,    AchievementEvent.EChallengeCompleted,   0,  "3"),
        new AchievementData("CgkIx4fOz-IbEAIQBw", AchievementType.EIncremental,   AchievementEvent.ETrajectileKicked,    100),
        new AchievementData("CgkIx4fOz-IbEAIQCA", AchievementType.EIncremental,   AchievementEvent.ETrajectileKicked,    1000),
        new AchievementData("CgkIx4fOz-IbEAIQCQ", AchievementType.EIncremental,   AchievementEvent.ETrajectileKicked,    5000),
        new AchievementData("CgkIx4fOz-IbEAIQCg", AchievementType.EIncremental,   AchievementEvent.ETaskCompleted,    10),
        new AchievementData("CgkIx4fOz-IbEAIQCw", AchievementType.EIncremental,   AchievementEvent.ETaskCompleted,    50),
        new AchievementData("CgkIx4fOz-IbEAIQDA", AchievementType.EIncremental,   AchievementEvent.EObjectCompleted,    100),
        new AchievementData("CgkIx4fOz-IbEAIQDQ", AchievementType.EIncremental,   AchievementEvent.EObjectCompleted,    500),
        new AchievementData("CgkIx4fOz-IbEAIQDg", AchievementType.EIncremental,   AchievementEvent.EObjectCompleted,    1000),
        new AchievementData("CgkIx4fOz-IbEAIQFg", AchievementType.EIncremental,   AchievementEvent.EExerciseRep,    100,    "Push-up"),
        new AchievementData("CgkIx4fOz-IbEAIQFw", AchievementType.EIncremental,   AchievementEvent.EExerciseRep,    1000,   "Push-up"),
        new AchievementData("CgkIx4fOz-IbEAIQGA", AchievementType.EIncremental,   AchievementEvent.EExerciseRep,    100,    "Sit-up"),
        new AchievementData("CgkIx4fOz-IbEAIQGw", AchievementType.EIncremental,   AchievementEvent.EExerciseRep,    1000,   "Sit-up"),
        new AchievementData("CgkIx4fOz-IbEAIQGQ", AchievementType.EIncremental,   AchievementEvent.EExerciseRep,    100,    "Keepie Uppie"),
        new AchievementData("CgkIx4fOz-IbEAIQGg", AchievementType.EIncremental,   AchievementEvent.EExerciseRep,    1000,    "Keepie Uppie")
    };

    /// <summary>
    /// Each template is cloned before it is stored, so progress changes never touch the shared
    /// AllAchievements entries. This runs only through Initialize, whose flag keeps a second Add
    /// pass from hitting existing keys.
    /// </summary>
    void LoadLocalAchievements()
    {
        foreach (var ach in AllAchievements)
        {
            AchievementData newAch = ach.Clone();
            achievementDataList.Add(newAch.id, newAch);
        }

        // The file name is per user: a user id of 42 gives persistentDataPath/42_achs.dat, which
        // is the same path Save builds.
        string filePath = Application.persistentDataPath + "/" + Game.Instance.LatestUserInfo.UserId + "_achs.dat";
        if (System.IO.File.Exists(filePath))
        {
            byte[] buff = Common.IO.FileHandle.ReadAllBytes(filePath);

			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true);
			string strXml = encoding.GetString(buff);
            MergeLocalAchievements(strXml); 
        }
        else
        {
            // With no save yet, the freshly cloned defaults are written so the file exists for
            // later loads.
            SaveLocalAchievements(filePath);
        }
    }

    /// <summary>
    /// Expects an Achievements root with one child element per achievement. Only CurrentStep and
    /// Completed are copied onto existing entries. Ids that are empty or not in the current table
    /// are skipped, so entries absent from the table are dropped and table entries missing from the
    /// file keep their defaults.
    /// </summary>
    void MergeLocalAchievements(string data)
    {
        XmlDocument doc = new XmlDocument();
        // A null resolver stops the parser from fetching external entities or DTDs referenced by
        // the file.
        doc.XmlResolver = null;
        doc.LoadXml(data);
        XmlNodeList saveFile = doc.GetElementsByTagName("Achievements");

        foreach (XmlNode node in saveFile)
        {
            foreach (XmlNode xmlNode in node)
            {
                // Missing attributes fall back to the given defaults, so a bare element reads as
                // step 0 and not completed, and an element without an Id is ignored.
                string id = Util.ReadAttribute(xmlNode, "Id", String.Empty);
                int steps = Util.ReadAttribute<int>(xmlNode, "Steps", 0);
                int curStep = Util.ReadAttribute<int>(xmlNode, "CurrentStep", 0);
                string param = Util.ReadAttribute(xmlNode, "Param", String.Empty);
                bool com = Util.ReadAttribute<bool>(xmlNode, "Completed", false);

                AchievementEvent ev = (AchievementEvent) Util.ReadAttribute<int> (xmlNode, "Event", (int)AchievementEvent.ENone);
                AchievementType type = (AchievementType) Util.ReadAttribute<int> (xmlNode, "Type", (int)AchievementType.ESingleshot);

                if (!String.IsNullOrEmpty(id) && achievementDataList.ContainsKey (id))
                {
                    achievementDataList[id].currentStep = curStep;
                    achievementDataList[id].completed = com;
                }

            }
        }
    }

    /// <summary>
    /// Rebuilds the whole file from the dictionary on every call, writing one Achievement element
    /// per entry with its id, target steps, progress, parameter, event number and completion flag.
    /// </summary>
    void SaveLocalAchievements (string filePath)
    {
        XmlDocument doc = new XmlDocument ();
        doc.LoadXml ("<Achievements></Achievements>");
        XmlElement achievList = doc.DocumentElement;

        foreach (var i in achievementDataList)
        {
            var node = doc.CreateNode(XmlNodeType.Element, "Achievement", string.Empty);
                
            Util.WriteAttribute(doc, node, "Id", i.Value.id);
            Util.WriteAttribute(doc, node, "Steps", i.Value.steps);
            Util.WriteAttribute(doc, node, "CurrentStep", i.Value.currentStep);
            Util.WriteAttribute(doc, node, "Param", i.Value.param);
            Util.WriteAttribute(doc, node, "Event", (int)i.Value.aEvent);
            Util.WriteAttribute(doc, node, "Completed", i.Value.completed);

            achievList.AppendChild(node);
        }

        byte[] buffer;
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding (true);
        buffer = encoding.GetBytes (doc.OuterXml);

        Common.IO.FileHandle.WriteAllBytes(filePath, buffer);
    }
    

    public bool initialized;
    /// <summary>
    /// Writes current progress to the same per-user path used at load. Nothing in this class saves
    /// after TriggerEvent, so callers decide when progress is written.
    /// </summary>
    public void Save()
    {
        string filePath = Application.persistentDataPath + "/" + Game.Instance.LatestUserInfo.UserId + "_achs.dat";
        SaveLocalAchievements (filePath);
    }
    /// <summary>
    /// Runs once per instance, and later calls return at once. Local state is loaded synchronously
    /// before the Social request, so the callback always finds the dictionary filled.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
            return;

        initialized = true;

        LoadLocalAchievements();

        Social.LoadAchievements(onAchievementsLoadComplete);
    }

    // loading complete,
    // merge the results into the dictionary
    void onAchievementsLoadComplete(IAchievement[] achievements)
    {
        // A null array leaves the locally loaded progress untouched.
        if (achievements == null)
            return;

        foreach (var ac in achievements)
        {
            AchievementData achData = null;
            // Platform achievements that are not in the local table are ignored.
            if (achievementDataList.TryGetValue(ac.id, out achData))
            {
                achData.SyncWithIAchievement(ac);
            }
        }

    }

    /// <summary>
    /// A match needs the same event, an exactly equal parameter string and an unfinished entry. For
    /// example, TriggerEvent(ELevelCompleted, "Street") reaches only the Street entry, while a call
    /// with no parameter reaches only entries whose param is the empty string. The completed check
    /// stops finished entries from receiving further events.
    /// </summary>
    public void TriggerEvent(AchievementEvent aEvent, string p = "")
    {
        foreach (var ac in achievementDataList)
        {
            if (ac.Value.aEvent == aEvent && 
                ac.Value.param == p &&
                ac.Value.completed == false)
            {
                ac.Value.HandleEvent(p);
            }
        }
    }
}
