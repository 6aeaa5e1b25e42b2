/*
 * Lets the player browse scenes one at a time and start one that is playable. The constructor
 * finds the level panel's children, wires the Back, Next, Previous and Accept buttons, and hides
 * everything. Each call to SetVisible resets the browsing index to the game's active scene. Next
 * and Previous move that index within the scene count and hide their own button at either end.
 * UpdateSceneToUI then shows the scene's icon, and either the lock or the Accept button depending
 * on the player's progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Zalvitor
{
  public class LevelSelector
  {
		private GameObject rootFrame;

		private GameObject levelItem;

		private GameObject description;

		private GameObject nextButton;

		private GameObject prevButton;

    private GameObject level;

    private GameObject lockImage;

    private GameObject acceptButton;

    private GameObject backButton;

    private GameObject popupDimLayer;

		private MainLogic ml;

    /// <summary>
    /// Index of the scene being shown, which is not necessarily the one in play. It becomes the
    /// active scene only when Accept is pressed.
    /// </summary>
    private int currentSceneIndex;

    private MainMenu menu;

		public LevelSelector(MainMenu menu, GameObject rootFrame, MainLogic ml)
		{
			this.rootFrame = rootFrame;

      this.menu = menu;

			this.ml = ml;

			this.level = this.rootFrame.transform.Find ("Level").gameObject;
			
			this.levelItem = this.level.transform.Find ("LevelItem").gameObject;

			this.description = this.level.transform.Find ("Description").gameObject;

      this.nextButton = this.level.transform.Find ("NextButton").gameObject;

      this.lockImage = levelItem.transform.Find ("Lock").gameObject;

      this.backButton = this.rootFrame.transform.Find ("ButtonLayout/ExitButton").gameObject;
      this.backButton.GetComponent<Button>().onClick.AddListener(() => this.OnBackButton(this.backButton));

      // The dim layer is looked up globally by path rather than under rootFrame, and it is shown
      // and hidden together with the selector.
      this.popupDimLayer = GameObject.Find("MenuCanvas/PopupDimLayer");
      this.popupDimLayer.SetActive(false);

      this.nextButton.GetComponent<Button>().onClick.AddListener(() => this.OnNextScene(this.nextButton));

      this.prevButton = this.level.transform.Find("PrevButton").gameObject;
			this.prevButton.GetComponent<Button>().onClick.AddListener(() => this.OnPreviousScene(this.prevButton));

      this.acceptButton = level.transform.Find ("AcceptButton").gameObject;
			this.acceptButton.GetComponent<Button>().onClick.AddListener(() => this.OnAccept(this.acceptButton));

			this.SetVisible(false);			
		}

    private void OnAccept(GameObject button) {
      // Stores the browsed index as the active scene first, then unlocks achieved rewards and
      // starts the playground.
      Game.Instance.ActiveSceneIndex = this.currentSceneIndex;
      Game.Instance.UnlockAchievedRewards();
      Game.Instance.StartPlayground(false);
    }

		private void OnBackButton(GameObject button)
		{
			this.SetVisible(false);
		}

    private void OnNextScene(GameObject button)
    {
      int numberOfScenes = Game.Instance.GetNumberOfScenes();
      // The bound check keeps the index below the scene count. With 5 scenes at index 3, Next
      // moves to 4 and hides itself, and a further press leaves the index at 4.
      if (this.currentSceneIndex < numberOfScenes - 1)
        this.currentSceneIndex++;
      
      if (this.currentSceneIndex == numberOfScenes-1)
        this.nextButton.SetActive(false);

      this.prevButton.SetActive(true);

      this.UpdateSceneToUI(Game.Instance.GetScene(this.currentSceneIndex));
    }

    private void OnPreviousScene(GameObject button)
    {
      int numberOfScenes = Game.Instance.GetNumberOfScenes();
      if (this.currentSceneIndex != 0)
        this.currentSceneIndex--;

      if (this.currentSceneIndex == 0)
        this.prevButton.SetActive(false);

      this.nextButton.SetActive(true);

      this.UpdateSceneToUI(Game.Instance.GetScene(this.currentSceneIndex));
    }

    private void UpdateSceneToUI(Scene scene)
    {
      var img = this.levelItem.transform.Find("Image").GetComponent<Image>();
			img.sprite = Resources.Load<Sprite>(scene.Icon);

      int sceneIndex = Game.Instance.GetSceneIndex(scene);

      // Scenes up to the player's CurrentSceneIndex are playable; those after it show the lock and
      // hide Accept. With CurrentSceneIndex 2, scenes 0, 1 and 2 are open.
      if (sceneIndex > Game.Instance.Player.CurrentSceneIndex) {
        this.lockImage.SetActive(true);
        this.acceptButton.SetActive(false);
      }
      else {
        this.acceptButton.SetActive(true);
        this.lockImage.SetActive(false);
      }
    }

    public void SetVisible(bool visible)
    {
      this.popupDimLayer.SetActive(visible);
      this.rootFrame.SetActive(visible);
      this.level.SetActive(visible);

      // Both arrows are re-enabled first, then the one at an end is hidden. Because of the else,
      // when index 0 is also the last scene only Previous is hidden.
      this.prevButton.SetActive(true);
      this.nextButton.SetActive(true);

      // Scene index must be set to active.
			this.currentSceneIndex = Game.Instance.ActiveSceneIndex;

      Debug.Log ("Active scene index: " + Game.Instance.ActiveSceneIndex);
      
      if (this.currentSceneIndex == 0)
        this.prevButton.SetActive(false);
      else if (this.currentSceneIndex == Game.Instance.GetNumberOfScenes()-1)
        this.nextButton.SetActive(false);
      
      this.UpdateSceneToUI(Game.Instance.GetScene(this.currentSceneIndex));
		}
  }
}
