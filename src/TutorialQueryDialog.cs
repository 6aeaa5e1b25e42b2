/*
 * Runs a yes/no prompt on the main menu that asks whether to play the tutorial. The constructor
 * finds the dialog and its two buttons, wires their clicks, gets the MainMenu from the
 * "MenuHandler" object and then hides the dialog. Yes hides the dialog and starts the tutorial. No
 * hides it, runs the game's first-time tutorial check and then sets up the cloud service.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialQueryDialog {

    private MainMenu menu;
    private GameObject frame;

    GameObject dialog;

    public TutorialQueryDialog() {
        // GameObject.Find returns only active objects, so "MenuCanvas/FirstTutorial" must still be
        // active when this is constructed; the constructor hides it only at its end.
        dialog = GameObject.Find("MenuCanvas/FirstTutorial").gameObject;

        frame = dialog.transform.FindChild("TutorialQuery").gameObject;

        GameObject yesButton = frame.transform.FindChild("Yes").gameObject;
        yesButton.GetComponent<Button>().onClick.AddListener(() => OnYesButton(yesButton));

        GameObject noButton = frame.transform.FindChild("No").gameObject;
        noButton.GetComponent<Button>().onClick.AddListener(() => OnNoButton(noButton));
            
        menu = GameObject.Find("MenuHandler").GetComponent<MainMenu>();
            
        dialog.SetActive(false);
    }

    void OnYesButton(GameObject button) {
        SetVisible(false);
        menu.StartTutorial();
    }

    void OnNoButton(GameObject button) {
        SetVisible(false);
        Zalvitor.Game.Instance.CheckFirstTimeTutorial();
        menu.SetupCloudService();
    }

    public void SetVisible(bool visible) {
        Debug.Log("Setting TutorialQueryDialog visible: " + visible);
        dialog.SetActive(visible);
    }
}
