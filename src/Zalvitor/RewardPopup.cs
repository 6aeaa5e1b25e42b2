/*
 * Shows the end-of-day reward dialog. It lights zero to three stars, builds a 3D preview of the
 * challenge's reward in front of the main camera, and tears that preview down when the dialog
 * closes. OnOpened reads the current calendar day and, when the day has a challenge, calls
 * SetupReward. SetupReward picks a model by the reward item's state and category, parents it under
 * a near-field object on the camera, freezes its physics and scales it to the view with
 * fitToCamera. When the preview is the player character itself, its transform and moving
 * rigidbodies are saved so OnClosed can put them back; any other preview object is destroyed
 * there. The Accept button stops any exercise playback, hides the popup, refreshes the day, turns
 * on placement mode and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zalvitor {
    public class RewardPopup : DialogBase {
        /// <summary>
        /// Name given to the prefab instance parented under the main camera and also its Resources
        /// path; SetupReward and OnClosed look the instance up by this name to replace or remove
        /// it.
        /// </summary>
        private readonly string NEAR_FIELD_OBJECT_NAME = "ItemNearFieldObject";
        /// <summary>
        /// Child of the near-field object that holds the reward model and any extra props such as
        /// the start cone or start line.
        /// </summary>
        private readonly string NEAR_FIELD_CONTAINER_OBJECT_NAME = "NearItemContainer";
        
		MainLogic mainLogic = null;
        private GameObject frame =  null;
        private GameObject accept = null;
        /// <summary>
        /// Object shown in the preview; it is either a new instance owned by this popup or the
        /// player's own object, and restorePlayerTransformation tells the two apart.
        /// </summary>
        private GameObject rewardObject = null;
        /// <summary>
        /// Player world position, rotation and scale, saved before the player is used as the
        /// preview and written back in OnClosed.
        /// </summary>
        private Vector3 playerPosition = Vector3.zero;
        private Quaternion playerRotation = Quaternion.identity;
        private Vector3 playerScale = new Vector3(1.0f, 1.0f, 1.0f);
        /// <summary>
        /// True exactly when rewardObject is the player object; it decides whether OnClosed
        /// restores or destroys the preview, and whether SetupReward disables game logic on it.
        /// </summary>
        private bool restorePlayerTransformation = false;
        /// <summary>
        /// Player rigidbodies that were non-kinematic before the preview; OnClosed makes only these
        /// non-kinematic again, so bodies that were already kinematic stay that way.
        /// </summary>
        private List<Rigidbody> playerBodies = new List<Rigidbody>();

		/// <summary>
		/// Needs an object named RewardPopup in the scene with an AcceptButton child holding a
		/// Button; the frame starts hidden until OnOpened.
		/// </summary>
		public RewardPopup(MainLogic mainLogic) {
            this.mainLogic = mainLogic;
            this.frame = GameObject.Find("RewardPopup");
            this.accept = this.frame.transform.FindChild("AcceptButton").gameObject;
            this.accept.GetComponent<Button>().onClick.AddListener(() => { OnRewardPopupAccept(this.accept); } );
            this.frame.SetActive(false);
        }

		/// <summary>
		/// Scales and places gameObject, a child of the camera, so its bounds fit the view at 0.4
		/// units in front of the main camera. The visible width and 75% of the visible height at
		/// that depth are divided by the object's size on each axis, with depth compared against
		/// the width. The smallest ratio becomes a uniform scale. Example: a view 0.5 wide and 0.4
		/// high (0.3 after the cut) with bounds 1 x 2 x 1 gives ratios 0.5, 0.15 and 0.5, so the
		/// scale is 0.15.
		/// </summary>
		private void fitToCamera(Camera camera, GameObject gameObject)
		{
            //Find width of object in screen
            gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            // Position and scale are reset first so the bounds are measured at unit scale, which
            // the ratios below assume.
            gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            Bounds b = PlacementHelper.GetObjectBounds(gameObject);
            // Viewport x from 0 to 1 at depth 0.4 gives the left and right edges of the view in
            // world space.
            Vector3 minP = new Vector3(0.0f, 0.0f, 0.4f);
            Vector3 maxP = new Vector3(1, 0.0f, 0.4f);


            //Screen pos 0 to world coordinates at 
            Vector3 wMin = Camera.main.ViewportToWorldPoint(minP);
            Vector3 wMax = Camera.main.ViewportToWorldPoint(maxP);

            // Viewport y from 0 to 1 at the same depth gives the bottom and top edges.
            minP = new Vector3(0.0f, 0, 0.4f);
            maxP = new Vector3(0.0f, 1.0f, 0.4f);

            Vector3 hMin = Camera.main.ViewportToWorldPoint(minP);
            Vector3 hMax = Camera.main.ViewportToWorldPoint(maxP);

            float screenWidth = (wMax - wMin).magnitude;
            float screenHeight = (hMax-hMin).magnitude * 0.75f;

            // A zero extent on an axis gives an infinite ratio, so that axis does not limit the
            // scale.
            float wRatio = screenWidth/((b.extents.x) * 2.0f);
            float hRatio = screenHeight/((b.extents.y) * 2.0f);

            //depth ratio
            float dRatio = screenWidth/((b.extents.z) * 2.0f);

            //get min ratio
            float min = Math.Min(Math.Min(wRatio, hRatio), dRatio);

            // Offset of the bounds centre from the object's position, scaled to the new size; only
            // its y part is used, to shift the object so its scaled content is centred vertically.
            Vector3 translation = (b.center - gameObject.transform.position) * min;

            // Placed 0.55 ahead of the camera in local z, with x left on the camera's centre line.
            gameObject.transform.localPosition = new Vector3(0.0f, -translation.y, 0.55f);

            //set scale
            gameObject.transform.localScale = new Vector3(min, min, min);
		}

        /// <summary>
        /// Stars and preview are built before the frame is shown; a day without a challenge gets
        /// zero stars and no new preview.
        /// </summary>
        protected override void OnOpened() {
            Day currentDay = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay(null);
            if (currentDay.challenge != null) {
                SetNumberOfStars(currentDay.challenge.NumberOfStars);
                SetupReward(currentDay);

                Game.Instance.SoundHandler.play("Reward", 1.0f, false, false);
               
                // The completion event is sent only when days cannot be skipped; its name joins
                // the active scene name and the day number, e.g. scene Park on day 3 gives
                // Park:Day3:Complete.
                if (!Util.ALLOW_SKIP_CALENDAR_DAYS) {
                    string complete = Game.Instance.ActiveScene.Name + ":Day" + currentDay.day + ":Complete";
                    Util.NewAnalyticsEvent (complete);
                }
            }
            else {
                SetNumberOfStars(0);
            }

            this.frame.SetActive(true);
        }

        /// <summary>
        /// Picks the preview by the reward item. A locked item is unlocked and shown as a card, as
        /// the player playing the exercise, as exercise equipment, as the player wearing new
        /// apparel, or as its prefab. An already unlocked item shows the player in shoes, a ball or
        /// energy prefab, or a coin. A missing item or category shows the coin. All previews then
        /// get the same freezing and fitting.
        /// </summary>
        private void SetupReward(Day currentDay) {
            Debug.Log("SetupReward: " + currentDay.challenge.prefabCategory);

            Category category = null;
            // The category name None means the reward has no item, so the code falls through to
            // the coin.
            if (currentDay.challenge.prefabCategory != "None") {
                category = Game.Instance.GetCategory(Category.GetType(currentDay.challenge.prefabCategory));
            }

            GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
            Transform existingItem = camera.transform.FindChild(NEAR_FIELD_OBJECT_NAME);

            // A near-field object left from an earlier opening is removed before a new one is
            // made.
            if (existingItem != null) {
                GameObject.Destroy(existingItem.gameObject);
            }
            
            GameObject nearFieldObject = GameObject.Instantiate(Resources.Load(NEAR_FIELD_OBJECT_NAME)) as GameObject;
            nearFieldObject.name = NEAR_FIELD_OBJECT_NAME;
            // Parented with worldPositionStays false, so the prefab's local placement is kept
            // relative to the camera.
            nearFieldObject.transform.SetParent(camera.transform, false);

            if (category != null) {
                ItemListDefinition item = category.GetItemByName(currentDay.challenge.rewardName);

                // A card reward is checked before the item's category, so it wins over any
                // category.
                if (item != null && item.state == ItemListDefinition.ItemState.ELocked) {
                    UnlockItemPopup.UnlockItem(item);
                    Debug.Log(item.category);

                    if (item.HasCardReward) {
                        this.rewardObject = GameObject.Instantiate(Resources.Load("RewardCard")) as GameObject;
                        Transform image = this.rewardObject.transform.FindChild("Image");

                        // The card face shows the item's icon, loaded from the icons folder by the
                        // item's image name.
                        image.GetComponent<Renderer>().material.mainTexture = Resources.Load("icons/" + item.Image) as Texture;
                    }
                    else if (item.category == Category.Type.EExercises) {
                        // The player transform is saved for every exercise, but only the running
                        // and basic kinds below show the player and set the restore flag.
                        playerPosition = Game.Instance.PlayerGameObject.transform.position;
                        playerRotation = Game.Instance.PlayerGameObject.transform.rotation;
                        playerScale = Game.Instance.PlayerGameObject.transform.localScale;
                        
                        Debug.Log(item.Prefab);

                        if (item.Prefab != string.Empty) {
                            // Running exercises are previewed by the player playing the run;
                            // Slalom and Sprint add a start cone or start line to the container
                            // beside the player.
                            if (item.Type == "RunningExercise") {
                                Game.Instance.PlayerGameObject.GetComponent<Character>().StartRunningExercisePlayback();

                                this.rewardObject = Game.Instance.PlayerGameObject;

                                if(item.Name == "Slalom")
                                {
                                    GameObject startConePrefab = GameObject.Instantiate(Resources.Load("Playground/Standards/Cone1")) as GameObject;
                                    // The cone sits outside rewardObject, so the freezing loop
                                    // below does not reach it, and it is made kinematic here
                                    // instead.
                                    startConePrefab.GetComponent<Rigidbody>().isKinematic = true;
                                    GameObject nearfieldContainer = nearFieldObject.transform.FindChild(NEAR_FIELD_CONTAINER_OBJECT_NAME).gameObject;
                                    // Local values set before SetParent with worldPositionStays
                                    // false become the cone's offset inside the container.
                                    startConePrefab.transform.localPosition = new Vector3(1, 0, 0);
                                    startConePrefab.transform.SetParent(nearfieldContainer.transform, false);
                                }
                                else if(item.Name == "Sprint")
                                {
                                    GameObject startLinePrefab = GameObject.Instantiate(Resources.Load("Street/Exercise/SprintGameLine")) as GameObject;
                                    GameObject nearfieldContainer = nearFieldObject.transform.FindChild(NEAR_FIELD_CONTAINER_OBJECT_NAME).gameObject;
                                    startLinePrefab.transform.localPosition = new Vector3(1, -0.84f, 2.88f);
                                    startLinePrefab.transform.SetParent(nearfieldContainer.transform, false);
                                }
                                
                                nearFieldObject.GetComponent<Animator>().enabled = false;
                                this.restorePlayerTransformation = true;
                            }
                            else if (item.Type == "BasicExercise") {
                                GameObject exercisePrefab = GameObject.Instantiate(Resources.Load(item.Prefab)) as GameObject;
                                ExerciseData exerciseData = exercisePrefab.GetComponent<ExerciseData>();

                                nearFieldObject.GetComponent<Animator>().enabled = false;
                                Game.Instance.PlayerGameObject.GetComponent<Character>().StartExercisePlayback(exerciseData);

                                this.rewardObject = Game.Instance.PlayerGameObject;
                                this.restorePlayerTransformation = true;
                            }
                            else {

                                // Other exercise types show the equipment when ExerciseData names
                                // an equipment resource; otherwise they show the exercise prefab
                                // itself with its ExerciseButton hidden.
                                GameObject exercisePrefab = GameObject.Instantiate(Resources.Load(item.Prefab)) as GameObject;
                                ExerciseData exerciseData = exercisePrefab.GetComponent<ExerciseData>();

                                if (exerciseData.equipment != string.Empty) {
                                    this.rewardObject = GameObject.Instantiate(Resources.Load(exerciseData.equipment)) as GameObject;

                                    ExerciseGadgetInit exerciseGadgetInit = this.rewardObject.GetComponentInChildren<ExerciseGadgetInit>();

                                    if (exerciseGadgetInit != null) {
                                        exerciseGadgetInit.enabled = false;
                                    }

                                    this.restorePlayerTransformation = false;

                                    // Only the equipment is shown, so the exercise instance is
                                    // destroyed once its data has been read.
                                    GameObject.Destroy(exercisePrefab.gameObject);
                                }
                                else {
                                    this.rewardObject = exercisePrefab;

                                    Transform exerciseButton = this.rewardObject.transform.FindChild("ExerciseButton");

                                    if (exerciseButton != null) {
                                        exerciseButton.gameObject.SetActive(false);
                                    }

                                    this.restorePlayerTransformation = false;
                                }
                            }
                        }
                        else {
                            // An exercise without a prefab falls back to a plain sphere.
                            this.rewardObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                            this.restorePlayerTransformation = false;
                        }
                    }
                    else if(item.category == Category.Type.EShoes ||
					        item.category == Category.Type.EHats ||
					        item.category == Category.Type.EUniforms) {
                        // Shoes, hats and uniforms are previewed on the idle player; OnClosed
                        // undoes the look by reapplying the player's selected items.
                        this.playerPosition = Game.Instance.PlayerGameObject.transform.position;
                        this.playerRotation = Game.Instance.PlayerGameObject.transform.rotation;
                        this.playerScale = Game.Instance.PlayerGameObject.transform.localScale;

                        Game.Instance.PlayerGameObject.GetComponent<Character>().Idle();

                        if (item.category == Category.Type.EShoes) {
                            Debug.Log("Shoes reward: " + item.Material + " - " + item.TargetNode);
                            Game.Instance.Player.ApplyShoes(Game.Instance.PlayerGameObject, item.Material, item.TargetNode);
                        } else if (item.category == Category.Type.EHats) {
                            Debug.Log("Hat reward: " + item.Material + " - " + item.Prefab);
                            Game.Instance.Player.ApplyHat(Game.Instance.PlayerGameObject, item.Prefab, item.Material);
                        } else if (item.category == Category.Type.EUniforms) {
                            Debug.Log("Uniform reward: " + item.Material);
                            Game.Instance.Player.ApplyUniform(Game.Instance.PlayerGameObject, item.Material);
                        }
                        
                        this.rewardObject = Game.Instance.PlayerGameObject;

                        this.restorePlayerTransformation = true;
                    }
                    else {
                        // Other locked items show their prefab, or a plain cube when none is set.
                        if (item.Prefab != string.Empty) {
                            this.rewardObject = GameObject.Instantiate(Resources.Load(item.Prefab)) as GameObject;
                        }
                        else {
                            this.rewardObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        }

                        this.restorePlayerTransformation = false;
                    }
                }
                else if (item != null) {
                    // Already unlocked items are passed to UnlockItem again; here only shoes use
                    // the player as the preview, while hats, uniforms and the rest fall to the
                    // coin.
                    UnlockItemPopup.UnlockItem(item);

                    if(item.category == Category.Type.EShoes) {
                        this.playerPosition = Game.Instance.PlayerGameObject.transform.position;
                        this.playerRotation = Game.Instance.PlayerGameObject.transform.rotation;
                        this.playerScale = Game.Instance.PlayerGameObject.transform.localScale;

                        Game.Instance.PlayerGameObject.GetComponent<Character>().Idle();
                        Game.Instance.Player.ApplyShoes(Game.Instance.PlayerGameObject, item.Material, item.TargetNode);
                        this.rewardObject = Game.Instance.PlayerGameObject;

                        this.restorePlayerTransformation = true;
                    }
                    else if(item.category == Category.Type.EBalls ||
					        item.category == Category.Type.EEnergy) {
                        this.restorePlayerTransformation = false;
                        this.rewardObject = GameObject.Instantiate(Resources.Load(item.Prefab)) as GameObject;
                    }
                    else {
                        this.rewardObject = GameObject.Instantiate(Resources.Load("CoinReward")) as GameObject;
                        this.restorePlayerTransformation = false;
                    }
                }
                else {
                    // A reward name missing from its category shows the coin model.
                    this.rewardObject = GameObject.Instantiate(Resources.Load("CoinReward")) as GameObject;
                    this.restorePlayerTransformation = false;
                }
            } else {
                this.rewardObject = GameObject.Instantiate(Resources.Load("CoinReward")) as GameObject;
                this.restorePlayerTransformation = false;
            }

            // The reward itself and the props added above all end up under this container.
            GameObject container = nearFieldObject.transform.FindChild(NEAR_FIELD_CONTAINER_OBJECT_NAME).gameObject;

            // Disable logic in reward object. The player keeps its own, as it goes back to play
            // when the popup closes.
            if (!this.restorePlayerTransformation) {
                GoalAttacher[] goalAttachers = rewardObject.GetComponentsInChildren<GoalAttacher>();
                foreach (GoalAttacher goalAttacher in goalAttachers) {
                    goalAttacher.Initialize();
                    goalAttacher.enabled = false;
                }

                Cloth[] cloths = rewardObject.GetComponentsInChildren<Cloth>();
                foreach (Cloth cloth in cloths) {
                    cloth.enabled = false;
                }

                PointGameLogic[] pointGameLogics = rewardObject.GetComponentsInChildren<PointGameLogic>();
                foreach (PointGameLogic pointGameLogic in pointGameLogics) {
                    pointGameLogic.enabled = false;
                }

                ParticleSystem[] particleSystems = rewardObject.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particleSystem in particleSystems) {
                    GameObject.Destroy(particleSystem);
                }

                // Holes are switched off as whole game objects, unlike the components above, which
                // are disabled or removed one by one.
                HoleLogic[] holes = rewardObject.GetComponentsInChildren<HoleLogic>();
                foreach (HoleLogic holeLogic in holes) {
                    holeLogic.gameObject.SetActive(false);
                }
            }

            // Disable physics simulation.
            rewardObject.transform.localPosition = Vector3.zero;
            // Zeroed before SetParent with worldPositionStays false, so the reward sits at the
            // container's origin.
            rewardObject.transform.SetParent(container.transform, false);
            
            Rigidbody[] rigidbodies = rewardObject.GetComponentsInChildren<Rigidbody>();
            // Kinematic bodies stop gravity and collisions from moving the preview, including the
            // player when the player is shown; the player's moving bodies are kept to move again
            // on close.
            this.playerBodies.Clear();
            foreach (Rigidbody rigidbody in rigidbodies) {
                if (this.restorePlayerTransformation && !rigidbody.isKinematic) {
                    this.playerBodies.Add(rigidbody);
                }
                rigidbody.isKinematic = true;
            }

            // Only the first RopeRenderer found gets the thin 0.002 line width.
            RopeRenderer ropeRenderer = rewardObject.GetComponentInChildren<RopeRenderer>();
            if (ropeRenderer != null)
            {
                LineRenderer lineRenderer = ropeRenderer.gameObject.GetComponent<LineRenderer>();
                if (lineRenderer != null)
                {
                    lineRenderer.SetWidth(0.002f, 0.002f);
                }  
            }        

            Debug.Log("Reward transformation: " + rewardObject.transform.localPosition);

            // Fitting runs last, after the reward and props are parented, so it measures the
            // near-field object with them attached.
            this.fitToCamera(camera.GetComponent<Camera>(), nearFieldObject);
        }

        /// <summary>
        /// Undoes SetupReward. The preview is left alone when the main camera or rewardObject is
        /// missing, but the frame is hidden in every case.
        /// </summary>
        protected override void OnClosed() {
            GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
            
            if (camera != null) {
                if (this.rewardObject != null) {
                    Transform nearFieldObject = camera.transform.FindChild(NEAR_FIELD_OBJECT_NAME);
                    
                    if (nearFieldObject != null) {
                        // The reward is detached first because destroying the near-field object
                        // also destroys its children, which would take the player with it.
                        this.rewardObject.transform.parent = null;

                        GameObject.Destroy(nearFieldObject.gameObject);

                        // The player gets back its saved transform and its formerly moving bodies;
                        // any other preview is destroyed and the reference is dropped.
                        if (this.restorePlayerTransformation) {
                            this.rewardObject.transform.position = this.playerPosition;
                            this.rewardObject.transform.rotation = this.playerRotation;
                            this.rewardObject.transform.localScale = this.playerScale;
                            foreach (Rigidbody rigidbody in this.playerBodies) {
                                rigidbody.isKinematic = false;
                            }
                        }
                        else {
                            GameObject.Destroy(this.rewardObject);
                            this.rewardObject = null;
                        }
                    }
                    
                    
                    // The selected uniform, shoes and hat are applied again, replacing any apparel
                    // tried on in the preview; with no hat selected, empty names clear the hat.
                    Game.Instance.Player.ApplyUniform(Game.Instance.PlayerGameObject, Game.Instance.Player.SelectedUniform.Material);
                    Game.Instance.Player.ApplyShoes(Game.Instance.PlayerGameObject, Game.Instance.Player.SelectedShoes.Material, Game.Instance.Player.SelectedShoes.TargetNode);

                    if (Game.Instance.Player.SelectedHat == null) {
                        Game.Instance.Player.ApplyHat(Game.Instance.PlayerGameObject, string.Empty, string.Empty);
                    }
                    else {
                        Game.Instance.Player.ApplyHat(Game.Instance.PlayerGameObject, Game.Instance.Player.SelectedHat.Prefab, Game.Instance.Player.SelectedHat.Material);
                    }
                }
            }
            
            this.frame.SetActive(false);
        }

        /// <summary>
        /// Star n is opaque white when count is at least n, and white at 15% alpha otherwise. For
        /// example, count 2 lights Star1 and Star2 and dims Star3; 0 dims all three; values above 3
        /// look like 3.
        /// </summary>
        private void SetNumberOfStars(int count) {
            Color white = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            Color dim = new Color(1.0f, 1.0f, 1.0f, 0.15f);

            GameObject stars = this.frame.transform.FindChild("Stars").gameObject;
            stars.transform.FindChild("Star1").gameObject.GetComponent<Image>().color = (count >= 1) ? white : dim;
            stars.transform.FindChild("Star2").gameObject.GetComponent<Image>().color = (count >= 2) ? white : dim;
            stars.transform.FindChild("Star3").gameObject.GetComponent<Image>().color = (count >= 3) ? white : dim;
        }

        /// <summary>
        /// Stops the player's exercise or running playback before the popup is hidden; previews
        /// without a Character are only logged.
        /// </summary>
        private void OnRewardPopupAccept(GameObject obj) {
            Debug.Log("OnRewardPopupAccept");

            if (rewardObject != null) {
                Character character = rewardObject.GetComponent<Character>();
                
                if (character != null) {
                    Debug.Log ("Character: " + character.ActiveState);
                    
                    if (character.ActiveState == Character.State.EExercisePlayback) {
                        character.StopExercisePlayback();
                    }
                    else if (character.ActiveState == Character.State.ERunningExercisePlayback) {
                        character.StopRunningExercisePlayback();
                    }
                }
                else {
                    Debug.Log("No character on rewardobject");
                }
            }

            // After hiding, the current day's UI is refreshed, placement mode is turned on and the
            // game is saved.
            Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EReward, false);
            Game.Instance.CurrentScene.CalendarSchedule.CurrentDay(null).UpdateUI();
			
			this.mainLogic.EnablePlacementMode();
			Game.Instance.SaveGameData();
        }
    }
}
