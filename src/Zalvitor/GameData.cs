/*
 * Saves and restores a player's progress as an XML document kept in a per-user file under the
 * app's persistent data path. GenerateXML walks the player and every scene held by Game.Instance
 * to build a GameData root with Version, Player (gear, calendar, scenes) and Ads children. SaveTo
 * writes that text, and Save adds the lock and dirty checks before calling it. LoadFrom reads the
 * file back through ParseData, which checks the version and rebuilds a Player. ParseData also
 * writes star ratings, completion and task progress straight into the shared scene calendars.
 * DoNotAllowSave is raised while ParseData runs, and while it is true Save writes nothing.
 */
using Common.IO;
using System.IO;
using System.Linq;
using System.Xml;
using System;
using System.Text;
using UnityEngine;

namespace Zalvitor
{
	/// <summary>
	/// Load player data
	/// </summary>
	public class GameData
    {
        //increase these values if you wish to remove player saved data
        private int CURRENT_MAJOR_XMLVERSION;

        /// <summary>
        /// CheckVersion compares files against this and the major field, so raising this to 10
        /// makes every file saved at minor 9 load as incompatible. The major field has no
        /// initializer, so it holds 0 and is written as Major 0.
        /// </summary>
        private int CURRENT_MINOR_XMLVERSION = 9;
		private Player player;
        /// <summary>
        /// ParseData raises this at the start and clears it on either version outcome. While it is
        /// true, Save returns without writing.
        /// </summary>
        public bool DoNotAllowSave = false;
		
		public Player Player
        {
			get
            {
				return player;
			}

			set
            {
				player = value;
			}
		}

        public GameData()
        {

        }

        public void Init()
        {

        }

        /// <summary>
        /// Convert player data object to xml format for storage
        /// </summary>
        /// <param name="player_">Player object</param>
        public string GenerateXML(Player player_)
        {
            // The root comes from a literal so that Version, Player and Ads can be appended to
            // DocumentElement at the end. The Version node built next is only attached there.
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml("<GameData></GameData>");

            //version number of the file format
            XmlNode node = xmldoc.CreateNode(XmlNodeType.Element, "Version", string.Empty);
            // The class fields are written here, so each file carries the version that this
            // build's CheckVersion tests against.
            Util.WriteAttribute(xmldoc, node, "Major", CURRENT_MAJOR_XMLVERSION.ToString());
            Util.WriteAttribute(xmldoc, node, "Minor", CURRENT_MINOR_XMLVERSION.ToString());

            //player data
            XmlNode playerNode = xmldoc.CreateNode(XmlNodeType.Element, "Player", string.Empty);
            // The stats are plain attributes on Player; ParseData reads them back as 0 or false
            // when they are absent.
            Util.WriteAttribute<int>(xmldoc, playerNode, "XP", player_.XP);
            Util.WriteAttribute<int>(xmldoc, playerNode, "Coins", player_.Coins);
            Util.WriteAttribute<int>(xmldoc, playerNode, "Cash", player_.Cash);
            Util.WriteAttribute<float>(xmldoc, playerNode, "Energy", player_.Nrg);
            Util.WriteAttribute<bool>(xmldoc, playerNode, "TutorialCompleted", player_.TutorialCompleted);
            //owned gear items
            XmlNode gearNode = xmldoc.CreateNode(XmlNodeType.Element, "Gears", string.Empty);
            foreach (var entry in player_.ownedItems)
            {
                // Writes one Gear per owned entry. State and category are stored as integers and
                // cast back on load, so reordering either enum would change how existing files
                // load.
                XmlNode node_item = xmldoc.CreateNode(XmlNodeType.Element, "Gear", string.Empty);
                //write gear item name
                Util.WriteAttribute(xmldoc, node_item, "Name", entry.Value.Name);
                //write gear item states
                Util.WriteAttribute<int>(xmldoc, node_item, "State", (int)entry.Value.state);
                Util.WriteAttribute(xmldoc, node_item, "Condition", entry.Value.Condition);
                Util.WriteAttribute(xmldoc, node_item, "Units", entry.Value.Units);
                Util.WriteAttribute(xmldoc, node_item, "CategoryType", (int)entry.Value.category);
                // The ad count is only written for items that allow ad purchase. ParseData only
                // reads it when the loaded definition allows it, so the two checks must stay in
                // step.
                if (entry.Value.CanUseAdsToPurchase == true)
                { 
                    Util.WriteAttribute(xmldoc, node_item, "NumberOfAdsToWatchToPurchase", entry.Value.NumberOfAdsToWatchToPurchase);
                }

                gearNode.AppendChild(node_item);
            }
            playerNode.AppendChild(gearNode);

            // Looked up once from the current scene's schedule by the player's day index. It is
            // compared by reference below, so only that exact Day object gets its daily tasks
            // saved.
            Day currentDay = Game.Instance.CurrentScene.CalendarSchedule.DayFromIndex(player_.Day);
            XmlNode calendarNode = xmldoc.CreateNode(XmlNodeType.Element, "Calendar", string.Empty);
            // These two indices drive GetDayState when loading and the level number in
            // GetLevelFromData.
            Util.WriteAttribute(xmldoc, calendarNode, "CurrentSceneIndex", player_.CurrentSceneIndex);
            Util.WriteAttribute(xmldoc, calendarNode, "CurrentDayIndex", player_.Day);
            //save data from all scenes
            for (int i = 0; i < Game.Instance.GetNumberOfScenes(); i++)
            {
                //resave all calendar data, even if we are at the very begining of the game and there are no calendar progress to store
                var scheduleNode = xmldoc.CreateNode(XmlNodeType.Element, "Schedule", string.Empty);
                // ScheduleIndex lets ParseData find the scene again through GetScene. Day children
                // carry no index, so their order must match the schedule's days list.
                Util.WriteAttribute(xmldoc, scheduleNode, "ScheduleIndex", i);

                Scene scene = Game.Instance.GetScene(i);
                foreach(Day day in scene.CalendarSchedule.days)
                {
                    var dayNode = xmldoc.CreateNode(XmlNodeType.Element, "Day", string.Empty);
                    // A day without a challenge stores a rating of 0.
                    Util.WriteAttribute(xmldoc, dayNode, "Rating", day.challenge != null ? day.challenge.NumberOfStars : 0);

                    //save daily tasks if we are within current calendar day
                    if (day == currentDay && day.dailyTasks != null)
                    {
                        foreach (var task in currentDay.dailyTasks)
                        {
                            Task currentTask = task.Value;

                            var taskNode = xmldoc.CreateNode(XmlNodeType.Element, "DailyTask", string.Empty);
                            // On load, Key must match a key in that day's dailyTasks, or ParseData
                            // ignores the task.
                            Util.WriteAttribute(xmldoc, taskNode, "Key", task.Key);
                            Util.WriteAttribute(xmldoc, taskNode, "Progress", currentTask.Progress);
                            Util.WriteAttribute(xmldoc, taskNode, "ProgressTarget", currentTask.ProgressTarget);
                            Util.WriteAttribute(xmldoc, taskNode, "Completed", currentTask.Completed);

                            dayNode.AppendChild(taskNode);
                        }
                    }

                    scheduleNode.AppendChild(dayNode);
                }
                calendarNode.AppendChild(scheduleNode);
            }
            playerNode.AppendChild(calendarNode);

            //save data for all scenes
            XmlNode scenesNode = xmldoc.CreateNode(XmlNodeType.Element, "Scenes", string.Empty);
            for (int i = 0; i < Game.Instance.GetNumberOfScenes(); i++)
            {
                Scene scene = Game.Instance.GetScene(i);
                var sceneNode = xmldoc.CreateNode(XmlNodeType.Element, "Scene", string.Empty);

                // Only the Unity scene name is stored for each scene, in index order.
                Util.WriteAttribute(xmldoc, sceneNode, "Name", scene.UnityScene);

                scenesNode.AppendChild(sceneNode);
            }
            playerNode.AppendChild(scenesNode);

            XmlNode adsNode = xmldoc.CreateNode(XmlNodeType.Element, "Ads", string.Empty);
            // The ad timers and counter live in their own root-level Ads element, outside Player.
            Util.WriteAttribute(xmldoc, adsNode, "GiftDelayTimer", player_.GiftDelayTimer);
            Util.WriteAttribute(xmldoc, adsNode, "AdDelayTimer", player_.AdDelayTimer);
            Util.WriteAttribute(xmldoc, adsNode, "VideosToWatch", player_.VideosToWatch);

            // Children are appended in this order, so Version precedes Player and Ads in the
            // output.
            XmlElement root = xmldoc.DocumentElement;
            root.AppendChild(node);
            root.AppendChild(playerNode);
            root.AppendChild(adsNode);

            return xmldoc.OuterXml;
        }

        public void SaveTo(Player player_, string filePath)
        {
            // The XML is built first, so an exception while building it happens before the file
            // system is touched.
            string xmldoc = GenerateXML(player_);

            //write to file system, beside the old file first, so a failed write keeps it
            byte[] data = new UTF8Encoding(true).GetBytes(xmldoc);
            FileHandle.WriteAllBytes(filePath + ".tmp", data);

            // File.Move throws when the destination exists, so the old file is deleted first.
            // Between the delete and the move, only the .tmp copy exists.
            if (File.Exists(filePath) == true)
            {
                File.Delete(filePath);
            }
            File.Move(filePath + ".tmp", filePath);
        }

        /// <summary>
        /// Returns null when no file exists for this user, and versionOk is then left unchanged. On
        /// a version mismatch ParseData still returns a new Player with default values, so a
        /// non-null result alone does not show that saved data was applied.
        /// </summary>
        public Player LoadFrom(string userId, ref bool versionOk)
        {
            string xmldoc = string.Empty;

            // This is the same path pattern Save builds, so a file written there for a user id is
            // found here.
            string filePath = Application.persistentDataPath + '/' + userId  + "_wts.xml";

            Player playerInstance = null;
            if (File.Exists(filePath) == true)
            {
                //load from persistent file system
                byte[] data = FileHandle.ReadAllBytes(filePath);
                xmldoc = (new UTF8Encoding(true)).GetString(data);
                playerInstance = ParseData(xmldoc, ref versionOk);
            }

            if (playerInstance != null)
            {
                // Marking the new player clean means Save writes nothing until something sets
                // dataChanged again.
                playerInstance.dataChanged = false;
            }

            return playerInstance;
        }

        public void Save()
        {
            if (DoNotAllowSave)
            {
                return;
            }

            // Nothing in Save or SaveTo resets dataChanged, so after a write it stays true until
            // other code clears it.
            if (player.dataChanged == false)
            {
                //do not write the data, since it was not changed since last write
                return;
            }

            string filePath = Application.persistentDataPath + '/' + Game.Instance.LatestUserInfo.UserId + "_wts.xml";
            SaveTo(player, filePath);
        }


        /// <summary>
        /// Returns the Show attribute of the first WelcomeBack element, or false when the document
        /// has none. The break stops after the first match.
        /// </summary>
        public bool GetWelcomeBackInfo(string xmlData)
        {
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlData);

            XmlNodeList welcomeBackNodes = xmldoc.GetElementsByTagName("WelcomeBack");
            bool showWelcomeBackScreen = false;
            foreach(XmlElement node in welcomeBackNodes)
            {
                showWelcomeBackScreen = Util.ReadAttribute<bool>(node, "Show", false);
                break;
            }

            return showWelcomeBackScreen;
        }
        
        /// <summary>
        /// Parse data only to get the level we are at
        /// </summary>
        /// <param name="xmlData">raw xml fila data</param>
        public int GetLevelFromData(string xmlData, ref bool versionOk)
        {
            Debug.Log(xmlData);

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlData);

            //access version number data
            int majorVersion = 0;
            int minorVersion = 1;
            // If several Version elements exist, the last one wins. With none, the defaults 0.1
            // fall below minor 9, so the data counts as incompatible.
            XmlNodeList versionNodes = xmldoc.GetElementsByTagName("Version");
            foreach (XmlElement node in versionNodes)
            {
                majorVersion = Util.ReadAttribute<int>(node, "Major", 0);
                minorVersion = Util.ReadAttribute<int>(node, "Minor", 1);
            }

            if (CheckVersion(majorVersion, minorVersion) == false)
            {
                //invalid file version!
                versionOk = false;
                // -1 comes back both for an incompatible version and, further down, for a document
                // without a Calendar element; versionOk tells the two apart.
                return -1;
            }
            else
            {
                versionOk = true;
            }

            //access calendar progress
            XmlNodeList calendarNodes = xmldoc.GetElementsByTagName("Calendar");
            foreach (XmlElement node in calendarNodes)
            {
                int currentSceneIndex = Util.ReadAttribute<int>(node, "CurrentSceneIndex", 0);
                int currentDayIndex = Util.ReadAttribute<int>(node, "CurrentDayIndex", 0);

                // Only the first Calendar element is used. For example, scene index 1 and day
                // index 4 give (4 + 1) + 1 * 30 = 35, and scene 0, day 0 gives 1.
                return (currentDayIndex + 1) + (currentSceneIndex * 30);
            }

            //error occurred!
            return -1;
        }
        /**
         * Convert xml formatted data to player class
         * 
         * @param xmlData raw xml formatted data 
         * 
         * @return instance of class player
         */
        public Player ParseData(string xmlData, ref bool versionOk)
        {
            DoNotAllowSave = true;
            Player playerInstance = new Player();

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlData);

            //access version number data
            int majorVersion = 0;
            int minorVersion = 1;
            XmlNodeList versionNodes = xmldoc.GetElementsByTagName("Version");
            foreach (XmlElement node in versionNodes)
            {
                majorVersion = Util.ReadAttribute<int>(node, "Major", 0);
                minorVersion = Util.ReadAttribute<int>(node, "Minor", 1);
            }

            if (CheckVersion(majorVersion, minorVersion) == false)
            {
                //incompatible data
                Debug.Log("Skip parsing, older file format: " + majorVersion + "." +  minorVersion.ToString() + "vs" + CURRENT_MAJOR_XMLVERSION.ToString() + "." + CURRENT_MINOR_XMLVERSION.ToString());
                //allow saving from now on, since we will be using new data
                DoNotAllowSave = false;
                // The returned Player is the untouched new instance, so the caller gets default
                // values and no scene calendar is modified.
                versionOk = false;
            }
            else
            {
                versionOk = true;

                Debug.Log("file format version: " + majorVersion + "." + minorVersion);
                //access calendar progress
                XmlNodeList calendarNodes = xmldoc.GetElementsByTagName("Calendar");
                // The calendar indices are read before anything else because GetDayState below
                // needs CurrentSceneIndex and Day already set on the new player.
                foreach (XmlElement node in calendarNodes)
                {
                    playerInstance.CurrentSceneIndex = Util.ReadAttribute<int>(node, "CurrentSceneIndex", 0);
                    playerInstance.Day = Util.ReadAttribute<int>(node, "CurrentDayIndex", 0);

                    // This searches the whole document rather than just the current Calendar
                    // element, so every Schedule is visited for each Calendar found.
                    XmlNodeList scheduleNodes = xmldoc.GetElementsByTagName("Schedule");
                    foreach (XmlElement scheduleNode in scheduleNodes)
                    {
                        int scheduleIndex = Util.ReadAttribute<int>(scheduleNode, "ScheduleIndex", -1);
                        // A missing ScheduleIndex reads as -1. Any index for which GetScene
                        // returns null is skipped.
                        Scene scene = Game.Instance.GetScene(scheduleIndex);

                        if(scene != null)
                        {
                            int index = 0;
                            foreach (var dayNode in scheduleNode.OfType<XmlNode>().Where(x => x.Name == "Day"))
                            {

                                Mark.State dayState = GetDayState(playerInstance, scheduleIndex, index);

                                // Days are matched by position: the nth Day element updates the
                                // nth day of the schedule. The file must therefore hold no more
                                // Day elements than the scene has days, or ElementAt throws.
                                Day day = scene.CalendarSchedule.days.ElementAt(index);
                                if (day.challenge != null)
                                {
                                    day.challenge.NumberOfStars = Util.ReadAttribute<int>(dayNode, "Rating", 0);
                                }

                                //update current daily tasks
                                if (dayState == Mark.State.Current)
                                {
                                    foreach (var taskNodeRaw in dayNode.OfType<XmlNode>().Where(x => x.Name == "DailyTask"))
                                    {
                                        string taskName = Util.ReadAttribute(taskNodeRaw, "Key", string.Empty);
                                        // Keys the day does not have are skipped. Only Progress
                                        // and ProgressTarget are restored, through Reinitialize.
                                        if (day.dailyTasks.ContainsKey(taskName))
                                        {
                                            Task task = day.dailyTasks[taskName];

                                            int progress = Util.ReadAttribute<int>(taskNodeRaw, "Progress", 0);
                                            int progressTarget = Util.ReadAttribute<int>(taskNodeRaw, "ProgressTarget", 0);
                                            task.Reinitialize(progress, progressTarget);
                                        }
                                    }
                                }
                                else if (dayState == Mark.State.Passed)
                                {
                                    //prewin all details from all dailies and challenges, since we don't want the player to play old levels!
                                    if (day.challenge != null)
                                    {
                                        // The rating was already applied above; a passed day's
                                        // challenge is also forced to completed.
                                        day.challenge.IsCompleted = true;
                                    }

                                    if (day.dailyTasks != null)
                                    {
                                        foreach (var dailyTask in day.dailyTasks.Values)
                                        {
                                            // Passing the target as both values makes each task
                                            // read as fully done, and saved progress for earlier
                                            // days is never read.
                                            dailyTask.Reinitialize(dailyTask.ProgressTarget, dailyTask.ProgressTarget);
                                        }
                                    }
                                }

                                index++;
                            }
                        }
                    }
                }

                // With several Player elements, the last one's values remain.
                XmlNodeList playerNodes = xmldoc.GetElementsByTagName("Player");
                foreach (XmlElement node in playerNodes)
                {
                    playerInstance.XP = Util.ReadAttribute<int>(node, "XP", 0);
                    playerInstance.Coins = Util.ReadAttribute<int>(node, "Coins", 0);
                    playerInstance.Cash = Util.ReadAttribute<int>(node, "Cash", 0);
                    playerInstance.Nrg = Util.ReadAttribute<float>(node, "Energy", 0);
                    playerInstance.TutorialCompleted = Util.ReadAttribute<bool>(node, "TutorialCompleted", false);
                }

                // Cleared first so that owned items come only from the file, not from whatever the
                // new Player starts with.
                playerInstance.ownedItems.Clear();
                XmlNodeList itemNodes = xmldoc.GetElementsByTagName("Gears");
                foreach (XmlElement node in itemNodes)
                {
                    foreach (XmlNode item in node)
                    {
                        // A missing CategoryType reads as 0 and is cast straight to the enum.
                        Category.Type category_id = (Category.Type)Util.ReadAttribute<int>(item, "CategoryType", 0);
                        Category cat = Game.Instance.GetCategory(category_id);
                        string id_name = Util.ReadAttribute(item, "Name", string.Empty);
                        ItemListDefinition def = cat.GetItemByName(id_name);
                        // Gear names not found in their category are dropped without any message.
                        if (def != null)
                        {
                            // A missing Condition defaults to 100 and a missing State to available.
                            def.Condition = Util.ReadAttribute<float>(item, "Condition", ItemListDefinition.MAX_CONDITION);
                            def.Units = Util.ReadAttribute<int>(item, "Units", 0);
                            def.state = (ItemListDefinition.ItemState)Util.ReadAttribute<int>(item, "State", (int)ItemListDefinition.ItemState.EAvailable);
                            //ffffffffffff well this is stupid but gotta deal with it, forcing energy category to remain locked is stupid
                            if (category_id == Category.Type.EEnergy && def.state == ItemListDefinition.ItemState.EAvailable)
                            {
                                // Energy items saved as available are promoted to unlocked on
                                // every load.
                                def.state = ItemListDefinition.ItemState.EUnlocked;
                            }

                            if (def.CanUseAdsToPurchase == true)
                            {
                                def.NumberOfAdsToWatchToPurchase = Util.ReadAttribute<int>(item, "NumberOfAdsToWatchToPurchase", 0);
                            }

                            // def is the object returned by the category lookup, changed in place
                            // with the file's values before it is added.
                            playerInstance.AddOwnedItem(def);
                            // Only items in use become the selected gear; an empty name falls back
                            // to the default item, or no hat.
                            if (def.state == ItemListDefinition.ItemState.EInUse)
                            {
                                // Categories not listed in this switch keep their in-use state but
                                // set no selection.
                                switch (category_id)
                                {
                                    case Category.Type.EShoes:
                                        playerInstance.SelectedShoes = string.IsNullOrEmpty(id_name) ? cat.GetItemByName("Sneakers (Black)") : def; break;
                                    case Category.Type.EUniforms:
                                        playerInstance.SelectedUniform = string.IsNullOrEmpty(id_name) ? cat.GetItemByName("Uniform 1") : def; break;
                                    case Category.Type.EBalls:
                                        playerInstance.SelectedTrajectile = string.IsNullOrEmpty(id_name) ? cat.GetItemByName("Old Football") : def; break;
                                    case Category.Type.EHats:
                                        playerInstance.SelectedHat = string.IsNullOrEmpty(id_name) ? null : def; break;
                                }
                            }
                        }
                    }
                }

                XmlNodeList sceneNodes = xmldoc.GetElementsByTagName("Scenes");
                foreach (XmlNode node in sceneNodes)
                {
                    foreach (XmlNode item in node)
                    {
                        string unity_name = Util.ReadAttribute(item, "Name", string.Empty);
                    }
                }


                XmlNodeList adsNodes = xmldoc.GetElementsByTagName("Ads");
                foreach (XmlElement node in adsNodes)
                {
                    // Missing Ads attributes reset the timers and the video count to 0.
                    playerInstance.GiftDelayTimer = Util.ReadAttribute<int>(node, "GiftDelayTimer", 0);
                    playerInstance.AdDelayTimer = Util.ReadAttribute<int>(node, "AdDelayTimer", 0);
                    playerInstance.VideosToWatch = Util.ReadAttribute<int>(node, "VideosToWatch", 0);
                }

                // Runs after XP and gear have been restored from the file.
                playerInstance.RecalculateSkillData();

                // Reached only on the compatible path; the other branch clears the flag itself.
                DoNotAllowSave = false;
            }

            return playerInstance;
        }

        /// <summary>
        /// Get calendar day state for specific scene index and day index
        /// </summary>
        /// <param name="scheduleIndex">schedule index to evaluate</param>
        /// <param name="dayIndex">day index to evaluate</param>
        public static Mark.State GetDayState(Player playerInstance, int scheduleIndex, int dayIndex)
        {
            // Starts as Current and changes only when the schedule or day differs from the
            // player's. With the player at scene 1, day 3: schedule 0 gives Passed; schedule 1
            // gives Passed for day 2, Current for day 3 and Locked for day 5; schedule 2 gives
            // Locked.
            var dayState = Mark.State.Current;

            if (scheduleIndex > playerInstance.CurrentSceneIndex)
            {
                dayState = Mark.State.Locked;
            }
            else if(scheduleIndex < playerInstance.CurrentSceneIndex)
            {
                dayState = Mark.State.Passed;
            }
            else if (dayIndex < playerInstance.Day)
            {
                dayState = Mark.State.Passed;
            }
            else if (dayIndex > playerInstance.Day)
            {
                dayState = Mark.State.Locked;
            }

            return dayState;
        }


        /// <summary>
        /// Returns true when the data is usable. A lower major always fails; otherwise only the
        /// minor is compared. With minor 9, a file at 0.8 fails and 0.9 or 0.12 pass, while a
        /// higher major with minor 3 still fails.
        /// </summary>
        private bool CheckVersion(int major, int minor)
        {
            bool isOldDataFormat = false;
            if (major < CURRENT_MAJOR_XMLVERSION)
            {
                isOldDataFormat = true;
            }
            if (isOldDataFormat == false && minor < CURRENT_MINOR_XMLVERSION)
            {
                isOldDataFormat = true;
            }

            return isOldDataFormat == false;
        }
    }
}
