/*
 * Day-start dialog that shows the next level and today's open tasks. It is built with the frame
 * hidden, fills its text when opened, and hides itself through PopupManager when Proceed is
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

namespace Zalvitor {
    public class StartDayFrame : DialogBase {
        MainLogic mainLogic = null;
        GameObject frame = null;
        GameObject accept = null;

        public StartDayFrame() {
            this.mainLogic = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
            this.frame = GameObject.Find("HUD/Canvas/Training/PopupRoot/DayStartFrame");

            GameObject acceptButton = this.frame.transform.FindChild("Panel/ProceedButton").gameObject;
            acceptButton.GetComponent<Button>().onClick.AddListener(() => { OnAcceptDayStart(acceptButton); } );
            
            this.frame.SetActive(false);
        }

        private void OnAcceptDayStart(GameObject button) {
            Debug.Log("OnAcceptDayStart");
            Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EStartDayFrame, false);
        }

        protected override void OnOpened() {
            this.UpdateData();
            
            this.frame.SetActive(true);
        }

        protected override void OnClosed() {
            this.frame.SetActive(false);
        }
        
        /// <summary>
        /// The title shows the level after the current one, e.g. level 4 gives Level 5. Tasks are
        /// redrawn only when the current scene is the active one and today's list is unfinished;
        /// otherwise the Tasks panel keeps its earlier content.
        /// </summary>
        private void UpdateData() {
            int nextLevel = Game.Instance.Player.CurrentLevel+1;
            this.frame.transform.FindChild("Panel/Title/Name").GetComponent<Text>().text = "Level " + nextLevel;
            if(Game.Instance.CurrentScene == Game.Instance.ActiveScene) {
                Day d = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay(null);
                if(!d.IsTaskListCompleted) {
                    Calendar.UpdateTasksView(d, this.frame.transform.FindChild("Panel/Tasks").gameObject);
                }
            }
        }
    }
}
