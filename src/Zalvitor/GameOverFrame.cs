/*
 * Game-over popup built on DialogBase. The constructor finds the frame by path, wires the accept
 * button, and hides the frame. Accepting closes the popup through PopupManager's EGameOverFrame
 * entry, and the open and close hooks toggle the frame's active state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Vectrosity;

namespace Zalvitor
{
    public class GameOverFrame : DialogBase
    {
        private GameObject frame;
        private GameObject accept;

        public GameOverFrame()
        {
            frame = GameObject.Find("HUD/Canvas/Training/PopupRoot/GameOverFrame");

            GameObject acceptButton = frame.transform.FindChild("AcceptButton").gameObject;
            acceptButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnAcceptGameOver(acceptButton);
            });

            frame.SetActive(false);
        }

        private void OnAcceptGameOver(GameObject button)
        {
            Debug.Log("OnAcceptGameOver");
            Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EGameOverFrame, false);
        }

        protected override void OnOpened()
        {
            frame.SetActive(true);
        }

        protected override void OnClosed()
        {
            frame.SetActive(false);
        }

        public void SetVisible(bool visible)
        {
            // Only logs the requested value; visibility goes through Open and Close.
            Debug.Log("GameOverFrame.SetVisible: " + visible);
        }
    }
}
