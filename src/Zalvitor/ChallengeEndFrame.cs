/*
 * Drives the end-of-challenge popup. The constructor finds the "ChallengeEndFrame" object and its
 * children by path, wires the accept and retry buttons, and hides the frame. Before Open, the
 * caller picks the outcome with Completed or Failed and lights stars with SetNumberOfStars.
 * OnOpened then shows the frame and plays the fail sound unless the outcome was success. Both
 * buttons close the popup through PopupManager's EChallengeEndFrame entry, and retry first raises
 * RetryChallenge.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using Vectrosity;

namespace Zalvitor
{
    public class ChallengeEndFrame : DialogBase
    {
        /// <summary>
        /// Raised before the popup is hidden, so subscribers run while the frame is still open.
        /// </summary>
        public event EventHandler RetryChallenge;

        private GameObject frame;
        private MainLogic mainLogic;
        private GameObject title;
        private GameObject description;
        private GameObject failedImage;
        private GameObject completedImage;
        private bool success;

        public ChallengeEndFrame()
        {
            // GameObject.Find only returns active objects, so the frame must be active when this
            // constructor runs.
            frame = GameObject.Find("ChallengeEndFrame");

            GameObject acceptButton = frame.transform.FindChild("AcceptButton").gameObject;
            acceptButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnAcceptEndOfChallenge(acceptButton);
            });
            

            GameObject retryButton = frame.transform.FindChild("RetryButton").gameObject;
            retryButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnRetryChallenge(acceptButton);
            });

            description = frame.transform.FindChild("Description").gameObject;
            title = frame.transform.FindChild("Title/Text").gameObject;
            // The frame is deactivated here, but the later Transform.FindChild lookups still reach
            // its inactive children.
            frame.SetActive(false);

            failedImage = frame.transform.FindChild("FailedImage").gameObject;
            completedImage = frame.transform.FindChild("CompletedImage").gameObject;
        }

        private void OnAcceptEndOfChallenge(GameObject button)
        {
            Debug.Log("OnAcceptEndOfChallenge");
            Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EChallengeEndFrame, false);
        }

        private void OnRetryChallenge(GameObject button)
        {
            Debug.Log("ChallengeEndFrame.OnRetryChallenge");
            if(RetryChallenge != null)
            {
                Debug.Log("call retrychallenge callback..");
                RetryChallenge.Invoke(this, EventArgs.Empty);
            }
            Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EChallengeEndFrame, false);
        }

        /// <summary>
        /// Star n is fully opaque when count &gt;= n and at 15% alpha otherwise. For example, count
        /// 2 lights Star1 and Star2 and dims Star3. A count of 0 or less dims all three, and a
        /// count above 3 lights all three.
        /// </summary>
        public void SetNumberOfStars(int count)
        {
            var activeColor = new Color(1, 1, 1, 1);
            var nonActiveColor = new Color(1, 1, 1, 0.15f);

            GameObject starParent = frame.transform.FindChild("Stars").gameObject;
            starParent.transform.FindChild("Star1").gameObject.GetComponent<Image>().color = count >= 1 ? activeColor : nonActiveColor;
            starParent.transform.FindChild("Star2").gameObject.GetComponent<Image>().color = count >= 2 ? activeColor : nonActiveColor;
            starParent.transform.FindChild("Star3").gameObject.GetComponent<Image>().color = count >= 3 ? activeColor : nonActiveColor;            
        }

        /// <summary>
        /// Sets success, which OnOpened reads, so call this before Open.
        /// </summary>
        public void Completed()
        {
            this.success = true;
            title.GetComponent<Text>().text = "CHALLENGE COMPLETED";
            description.GetComponent<Text>().text = "Great work!";

            completedImage.SetActive(true);
            failedImage.SetActive(false);
        }

        public void Failed()
        {
            // Also sets success, which OnOpened reads to decide on the fail sound.
            this.success = false;
            title.GetComponent<Text>().text = "CHALLENGE FAILED";
            description.GetComponent<Text>().text = "Don't worry, you can try again!";
            completedImage.SetActive(false);
            failedImage.SetActive(true);
        }

        protected override void OnOpened()
        {
            frame.SetActive(true);
            // success starts false, so a frame opened without calling Completed also plays the
            // fail sound.
            if(!success)
            {
                Game.Instance.SoundHandler.play("ChallengeFail", 1, false, false);
            }
        }

        protected override void OnClosed()
        {
            frame.SetActive(false);
        }
    }
}
