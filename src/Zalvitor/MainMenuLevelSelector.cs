/*
 * Builds and runs the level selection popup. The constructor pairs each child under the frame's
 * Levels object with the game's scene at the same index, sets its icon and upper-cased name, and
 * wires a click that starts that scene. Showing the popup hides the lock icon of each level up to
 * the player's current scene index, and a click starts only a level in that range. MainMenu.Start
 * creates the selector and MainMenu.StartPlayground opens it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Zalvitor;
using System.Linq;

namespace Zalvitor
{
    public class MainMenuLevelSelector
    {
        private GameObject rootFrame;
        private GameObject acceptButton;
        private GameObject backButton;

        private GameObject popupDimLayer;

        private MainLogic ml;
        private int currentSceneIndex;
        private MainMenu menu;
        private List<LevelItem> levels = new List<LevelItem>();

        /// <summary>
        /// Expects Game to have a scene for every level child. The scene variable is declared
        /// inside the loop, so each click lambda captures its own scene. All locks start shown, and
        /// the popup and dim layer start hidden.
        /// </summary>
        public MainMenuLevelSelector(MainMenu menu, GameObject rootFrame, MainLogic ml)
        {
            this.rootFrame = rootFrame;
            this.menu = menu;
            this.ml = ml;

            GameObject levelRoot = rootFrame.transform.FindChild("Levels").gameObject;
            for (int i = 0; i < levelRoot.transform.childCount; i++)
            {
                LevelItem li = new LevelItem();
                li.root = levelRoot.transform.GetChild(i).gameObject;
                li.lockIcon = li.root.transform.FindChild("LevelItem/Lock").gameObject;
                li.image = li.root.transform.FindChild("LevelItem/Image").gameObject;
                li.description = li.root.transform.FindChild("LevelItem/GameObject/Description").gameObject;
                levels.Add(li);
            }

            for (int i = 0; i < levels.Count; i++)
            {
                Scene scene = Game.Instance.GetScene(i);
                LevelItem currentLevel = levels.ElementAt(i);
                currentLevel.image.GetComponent<Image>().sprite = Resources.Load<Sprite>(scene.Icon);
                currentLevel.lockIcon.SetActive(true);
                currentLevel.description.GetComponent<Text>().text = scene.Name.ToUpper();
                
                currentLevel.image.GetComponent<Button>().onClick.AddListener(() => {
                        OnAccept(scene);
                });
                
            }
            
            backButton = rootFrame.transform.FindChild("BackButton").gameObject;
            backButton.GetComponent<Button>().onClick.AddListener(() => {
                OnBackButton(backButton);
            });

            popupDimLayer = GameObject.Find("MenuCanvas/PopupDimLayer");
            popupDimLayer.SetActive(false);
            SetVisible(false);
        }

        /// <summary>
        /// For example, with CurrentSceneIndex 1, scenes 0 and 1 start and scene 2 does nothing,
        /// with no feedback.
        /// </summary>
        void OnAccept(Scene scene)
        {
            int sceneIndex = Game.Instance.GetSceneIndex(scene);

            Debug.Log("current Scene index: " + Game.Instance.Player.CurrentSceneIndex);

            if (sceneIndex <= Game.Instance.Player.CurrentSceneIndex)
            {
                Game.Instance.ActiveSceneIndex = Game.Instance.GetSceneIndex(scene);
                Game.Instance.UnlockAchievedRewards();
                Game.Instance.StartPlayground(false);
            }            
        }

        void OnBackButton(GameObject button)
        {
            SetVisible(false);
        }

        /// <summary>
        /// Unlock state is checked on every show, but locks are only turned off, never back on. For
        /// example, with CurrentSceneIndex 2, items 0 to 2 lose their lock.
        /// </summary>
        public void SetVisible(bool visible)
        {
            popupDimLayer.SetActive(visible);
            rootFrame.SetActive(visible);

            // Hide the lock icon of unlocked levels
            if (visible)
            {
                for (int i = 0; i < levels.Count; i++)
                {
                    LevelItem currentLevel = levels.ElementAt(i);

                    if (i <= Game.Instance.Player.CurrentSceneIndex)
                    {
                        currentLevel.lockIcon.SetActive(false);
                    }
                }
            }
        }

        private class LevelItem
        {
            public GameObject root;
            public GameObject description;
            public GameObject image;
            public GameObject lockIcon;
        }
    }
}
