/*
 * Statistics popup showing the player's energy, accuracy, strength and XP as progress bars with
 * text. The constructor finds the view and its four rows by fixed scene paths and hides the view.
 * SetVisible(true) refills every row from Game.Instance.Player before activating the view;
 * SetVisible(false) only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor {
    public class StatisticsFrame {
        MainLogic mainLogic = null;
        GameObject statisticsView = null;
		
		// Skill elements
		private GameObject xp = null;
		private GameObject accuracy = null;
		private GameObject energy = null;
		private GameObject strength = null;

        /// <summary>
        /// Needs MainGameLogic and the StatisticsFrame path in the scene; the Energy row sits
        /// directly under the view, while the other rows sit under ContentArea.
        /// </summary>
        public StatisticsFrame() {
        Debug.Log("stats frame begin");
            this.mainLogic = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
            this.statisticsView = GameObject.Find("HUD/Canvas/Training/PopupRoot/StatisticsFrame").gameObject;
            Debug.Log(this.statisticsView);
            GameObject acceptButton = this.statisticsView.transform.Find("AcceptButton").gameObject;
            acceptButton.GetComponent<Button>().onClick.AddListener(() => { OnStatisticsViewAcceptButtonClicked(acceptButton); } );

            this.xp = this.statisticsView.transform.FindChild("ContentArea/XP").gameObject;
            this.accuracy = this.statisticsView.transform.FindChild("ContentArea/Accuracy").gameObject;
            this.strength = this.statisticsView.transform.FindChild("ContentArea/Strength").gameObject;
            this.energy = this.statisticsView.transform.FindChild("Energy").gameObject;

            this.SetVisible(false);
        Debug.Log("statsframe ctr end");
        }

        public void SetVisible(bool visible) {
           
           if(visible) {
                // Energy		
		        this.energy.transform.FindChild("Progress").transform.FindChild("Value").GetComponent<Progress>().SetProgress(Game.Instance.Player.Nrg / Player.MAX_ENERGY_LEVEL);

		        // Adding 0.005 before truncating to an int rounds to the nearest percent: 0.996
		        // gives 100 % and 0.994 gives 99 %.
		        float progress = Game.Instance.Player.Nrg / Player.MAX_ENERGY_LEVEL;
				progress += 0.005f;
				string text = ((int)(progress * 100.0f)).ToString() + " %";

		        this.energy.transform.FindChild("Progress").transform.FindChild("Text").GetComponent<Text>().text = text;

				// Skill

				this.accuracy.transform.FindChild("Progress").transform.FindChild("Value").GetComponent<Progress>().SetProgress(Game.Instance.Player.Skill);
				// Skill, Power and XP are passed to SetProgress unscaled and shown with plain
				// ToString, and each row's Count label is cleared.
				string accuracyText = Game.Instance.Player.Skill.ToString();
				this.accuracy.transform.FindChild("Progress").transform.FindChild("Text").GetComponent<Text>().text = accuracyText;
				this.accuracy.transform.FindChild("Count").transform.FindChild("Value").GetComponent<Text>().text = "";
					
				// Power

				this.strength.transform.FindChild("Progress").transform.FindChild("Value").GetComponent<Progress>().SetProgress(Game.Instance.Player.Power);
				string strengthText = Game.Instance.Player.Power.ToString();
				this.strength.transform.FindChild("Progress").transform.FindChild("Text").GetComponent<Text>().text = strengthText;
				this.strength.transform.FindChild("Count").transform.FindChild("Value").GetComponent<Text>().text = "";
					
				// XP

				this.xp.transform.FindChild("Progress").transform.FindChild("Value").GetComponent<Progress>().SetProgress(Game.Instance.Player.XP);
				string xpText = Game.Instance.Player.XP.ToString();
				this.xp.transform.FindChild("Progress").transform.FindChild("Text").GetComponent<Text>().text = xpText;
				this.xp.transform.FindChild("Count").transform.FindChild("Value").GetComponent<Text>().text = "";
            }
            this.statisticsView.SetActive(visible);
        }

        public void OnStatisticsViewAcceptButtonClicked(GameObject obj) {
        }
    }
}
