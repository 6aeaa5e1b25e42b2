/*
 * Describes one level: string settings read from XML elements, a calendar schedule built from the
 * calendar file, and a list of item definitions. ReadFromXml fills the properties and then calls
 * Prepare. The schedule stays null until Prepare runs, so CalendarSchedule, Validate,
 * CalculateItemUnlockLevels and EndOfSeason need Prepare to run first.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace Zalvitor
{
	public class Scene
	{
        Schedule schedule = null;

        List<ItemListDefinition> items = new List<ItemListDefinition>();

        public void AddItem(ItemListDefinition ild)
        {
            items.Add(ild);
        }

        public void UnlockItems()
        {
            foreach(ItemListDefinition i in items)
            {
                // Only free and preset items become available; items of other categories keep
                // their state.
                if(i.category == Category.Type.EFree || i.category == Category.Type.EPresets)
                    i.state = ItemListDefinition.ItemState.EAvailable;
            }
        }

        public string UnityScene
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string LoadingScreen
        {
            get;
            set;
        }

        public string GoalName
        {
            get;
            set;
        }

        public string Icon
        {
            get;
            set;
        }

        public string CalendarScheduleFile
        {
            get;
            set;
        }

        public Schedule CalendarSchedule
        {
            get { return schedule; }
            // The setter is empty, so the schedule can change only through Prepare.
            private set { }
        }

        public void Prepare()
        {
            schedule = Calendar.CreateSchedule(CalendarScheduleFile);
        }

        public void CalculateItemUnlockLevels(int sceneIndex)
        {
            // Example: scene index 2 and day 5 give 2 * 30 + 5 = 65 as the unlock level.
            int levelOffset = sceneIndex * 30;

            foreach (Day d in schedule.days)
            {
                // Challenges don't have to exist

                if (d.challenge.prefabCategory != "None" && d.challenge.rewardName != "None")
                {
                    // Reached only when neither the challenge category nor the reward name is
                    // None; the reward item in that category gets the unlock level.
                    var type = Category.GetType(d.challenge.prefabCategory);
                    var cat = Game.Instance.GetCategory(type);
                    var ild = cat.GetItemByName(d.challenge.rewardName);
                    ild.LevelNeededToUnlock = d.day + levelOffset;
                }
            }
        }

        public void EndOfSeason()
        {
            schedule.AddEndOfSeasonPage();
        }

        public void ReadFromXml(XmlNodeList items)
        {
            foreach (XmlNode item in items)
            {
                // Element names are matched exactly; unknown names are ignored, and a repeated
                // element keeps its last value.
                if (item.Name == "UnityScene")
                    UnityScene = item.InnerText;
                if (item.Name == "Name")
                    Name = item.InnerText;
                if (item.Name == "Goal")
                    GoalName = item.InnerText;
                if (item.Name == "Icon")
                    Icon = item.InnerText;
                if (item.Name == "LoadingScreen")
                    LoadingScreen = item.InnerText;
                if (item.Name == "Calendar")
                    CalendarScheduleFile = item.InnerText;
            }

            Prepare();
        }

        public bool Validate()
        {
            return Calendar.ValidateSchedule(schedule);
        }
    }

}
