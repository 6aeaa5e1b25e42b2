/*
 * Runs the level-completed popup. The constructor finds the game logic and the popup frame by
 * scene path, wires the Accept button and hides the frame. OnOpened plays the completion sound and
 * shows the frame, and OnClosed hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Zalvitor
{
  public class LevelCompleted : DialogBase
  {
		private GameObject frame;

    private MainLogic mainLogic;

		GameObject accept;

    public LevelCompleted()
    {
			this.mainLogic = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();

			this.frame = GameObject.Find ("HUD/Canvas/Training/PopupRoot/LevelCompleted");
			// With no path separator, this finds only a direct child of the frame named
			// AcceptButton.
			var acceptButton = this.frame.transform.FindChild ("AcceptButton").gameObject;
			acceptButton.GetComponent<Button>().onClick.AddListener (() => this.OnAcceptLevelCompleted (acceptButton));
			this.frame.SetActive (false);
    }

		private void OnAcceptLevelCompleted (GameObject button) {
			Debug.Log ("OnAcceptLevelCompleted");
      Debug.Log ("OnAcceptLevelCompleted: " + Game.Instance.CurrentScene.UnityScene);
			// Accept hides the popup through the PopupManager rather than hiding the frame
			// directly.
			Game.Instance.PopupManager.SetVisible (PopupManager.PopupType.ELevelCompletedFrame, false);
		}

    protected override void OnOpened()
    {
      Debug.Log("LevelCompleted.OnOpened: " + Game.Instance.CurrentScene.Name);

      Game.Instance.SoundHandler.play("LevelCompleted", 1.0f, false, false);
			this.frame.SetActive (true);
		}

    protected override void OnClosed()
    {
      Debug.Log ("LevelCompleted.OnClosed");
			this.frame.SetActive (false);
		}
  }
}
