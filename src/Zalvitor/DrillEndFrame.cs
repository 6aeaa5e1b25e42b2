/*
 * Controls the end-of-drill popup directly, without DialogBase. The constructor finds the dim
 * layer by path, wires the accept and retry buttons, and caches the rank and score texts before
 * hiding the layer. Each button hides the layer first and then notifies MainLogic.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Vectrosity;

namespace Zalvitor
{
    public class DrillEndFrame
    {
        private GameObject frame;
        private MainLogic mainLogic;
        private GameObject rank;
        private GameObject score;
        private Drill drill;
        private GameObject acceptButton;
        private GameObject retryButton;

        public DrillEndFrame(MainLogic ml)
        {
            mainLogic = ml;
            frame = GameObject.Find("HUD/Canvas/Drill/PopupDimLayer");

            acceptButton = frame.transform.FindChild("DrillEndFrame/AcceptButton").gameObject;
            acceptButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnAcceptEndOfDrill(acceptButton);
            });

            retryButton = frame.transform.FindChild("DrillEndFrame/RetryButton").gameObject;
            retryButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnRetryDrill(retryButton);
            });

            rank = frame.transform.FindChild("DrillEndFrame/ContentArea/Rank/Rank").gameObject;
            score = frame.transform.FindChild("DrillEndFrame/ContentArea/Score/Score").gameObject;
            frame.SetActive(false);
        }

        public bool IsVisible() { return frame.activeSelf; }

        public void Update()
        {
        }

        private void OnAcceptEndOfDrill(GameObject button)
        {
            // Hidden before MainLogic is notified, so IsVisible already reports false inside its
            // callback.
            SetVisible(false);
            mainLogic.OnDrillEndFrameClosed();
        }

        private void OnRetryDrill(GameObject button)
        {
            SetVisible(false);
            mainLogic.OnRetryDrill();
        }

        public void SetVisible(bool visible)
        {
            frame.SetActive(visible);
        }

        /// <summary>
        /// The score is shown with two decimals, so 7.5 becomes "7.50". The rank is reset to "...",
        /// so SetRank must be called after SetScore or its value is overwritten.
        /// </summary>
        public void SetScore(float score)
        {
            this.score.GetComponent<Text>().text = score.ToString("F2");
            rank.GetComponent<Text>().text = "...";
        }

        public void SetRank(int rank)
        {
            this.rank.GetComponent<Text>().text = rank.ToString();
        }

        public void SetDrill(Drill drill)
        {
            this.drill = drill;
        }
    }
}
