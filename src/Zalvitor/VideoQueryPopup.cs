/*
 * Shows a popup that asks whether to watch another gift video. It is opened and closed through
 * PopupManager with the EVideoQueryPopup type, and the OnOpened and OnClosed overrides show or
 * hide the popup object. Proceed closes the popup and then asks AdManager for a gift video. Abort
 * only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
    public class VideoQueryPopup : DialogBase
    {
        private GameObject popup;

        public VideoQueryPopup()
        {
            // GameObject.Find sees only active objects, so the popup must be active at
            // construction. The constructor hides it only after the buttons are wired.
            popup = GameObject.Find("HUD/Canvas/Training/PopupRoot/VideoQueryPopup");

            GameObject proceedButton = popup.transform.FindChild("ProceedButton").gameObject;
            proceedButton.GetComponent<Button>().onClick.AddListener(() => OnProceedToNextVideo(proceedButton));

            GameObject abortButton = popup.transform.FindChild("AbortButton").gameObject;
            abortButton.GetComponent<Button>().onClick.AddListener(() => OnAbortWatchingVideos(abortButton));

            popup.SetActive(false);
        }

        private void OnProceedToNextVideo(GameObject button)
        {
            Debug.Log("OnProceedToNextVideo");
            // The popup is closed before the video starts.
            Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EVideoQueryPopup, false);
            Game.Instance.AdManager.ShowGiftVideo();
        }

        private void OnAbortWatchingVideos(GameObject button)
        {
            Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EVideoQueryPopup, false);
        }

        protected override void OnOpened()
        {
            popup.SetActive(true);
        }

        protected override void OnClosed()
        {
            popup.SetActive(false);
        }

        public void SetVisible(bool visible)
        {
        }
    }
}
