/*
 * Drives the in-game pause popup: resume asks the popup manager to hide it, while exit stops cloud
 * autosave when a cloud service exists and then switches the main logic to main-menu load mode.
 * Opening and closing only toggle the frame, which starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
public class IngameFrame : DialogBase
{
	/*
	 * UI components.
	 */
	private GameObject frame;
	
	MainLogic ml;

	public IngameFrame (MainLogic ml)
	{
		this.ml = ml;
		
		// The constructor needs this scene path and its Resume and Exit children to exist.
		frame = GameObject.Find("HUD/Canvas/Training/PopupRoot/IngameFrame");
		
		GameObject resume = frame.transform.FindChild("Resume").gameObject;
		resume.GetComponent<Button>().onClick.AddListener(() => OnResume(resume));
		
		GameObject exitButton = frame.transform.FindChild("Exit").gameObject;
		exitButton.GetComponent<Button>().onClick.AddListener(() => OnBackToMain(exitButton));

		frame.SetActive(false);
	}
	
	private void OnBackToMain(GameObject button)
	{
		if (Game.Instance.CloudService != null)
		{
			Game.Instance.CloudService.StopAutoSaveTimer();
		}
		ml.EnableMainMenuLoadMode();
	}
	
	private void OnResume(GameObject button)
	{
		Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EIngameFrame, false);
	}
	
	protected override void OnOpened()
	{
		SetVisible(true);
	}
	
	protected override void OnClosed()
	{
		SetVisible(false);
	}
	
	private void SetVisible(bool visible)
	{
		frame.SetActive(visible);
	}
}
}
