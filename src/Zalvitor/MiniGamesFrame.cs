/*
 * Drives the minigame selection screen under MenuCanvas/Minigames. The constructor wires its
 * buttons and toggles. The toggle handlers record which drill prefab to load and how many balls to
 * use, and the play handler turns that stored choice into a running drill. The choice lives in the
 * fields and is read only when Play is pressed, so toggle changes in between simply overwrite it.
 * The back handler leaves minigame mode on Game and hides the frame through SetVisible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Zalvitor
{
		public class MiniGamesFrame
		{
				private MainMenu menu;
				GameObject frame;
				/// <summary>
				/// Stays at the enum's default value until one of the quantity toggles reports
				/// true; OnPlayButton copies it into the drill as it stands.
				/// </summary>
				private Drill.BallQuantity ballQuantity;
				bool pointGameToggle;
				/// <summary>
				/// These three defaults match what OnPointGameButton sets, so pressing Play without
				/// touching a game toggle starts the point game.
				/// </summary>
				Drill.Type selectedMiniGame = Drill.Type.EPointGame;
				string drillPrefab = "Minigames/PointGame";
				bool descendingOrder = true;
			
				public MiniGamesFrame (MainMenu menu)
				{
						Debug.Log ("Creating minigames frame");
						this.menu = menu;
					
						// Every FindChild below is relative to this object. GameObject.Find
						// returns only active objects, so MenuCanvas/Minigames must be active when
						// the constructor runs.
						frame = GameObject.Find ("MenuCanvas/Minigames");
						Debug.Log ("minigamesframe constructor: frame: " + frame);
					
						//Back button
						GameObject backButton = frame.transform.FindChild ("Layout/Footer/BackButton").gameObject;
						backButton.GetComponent<Button> ().onClick.AddListener (() => {
								OnBackButton (backButton);
						});
					
						//Start button
						GameObject playButton = frame.transform.FindChild ("Layout/Footer/PlayButton").gameObject;
						playButton.GetComponent<Button> ().onClick.AddListener (() => {
								OnPlayButton (backButton);
						});
					
						//Minigame toggle buttons
					
						//Point game
						GameObject pointGameToggleButton = frame.transform.FindChild ("Layout/Content/GamesList/GameSelectionList/Content/PointGameToggleButton").gameObject;
						// Toggle.onValueChanged fires for the toggle being switched off as well as
						// the one switched on. Each handler acts only on true, so the deselected
						// game cannot overwrite the new choice.
						pointGameToggleButton.GetComponent<Toggle> ().onValueChanged.AddListener ((value) => {
								OnPointGameButton (value);
						});
					
						//KeepieUppie
						GameObject keepieUppieToggleButton = frame.transform.FindChild ("Layout/Content/GamesList/GameSelectionList/Content/KeepieUppieToggleButton").gameObject;
						keepieUppieToggleButton.GetComponent<Toggle> ().onValueChanged.AddListener ((value) => {
								OnKeepieUppieButton (value);
						});
					
						//DistanceGame
						GameObject distanceGameToggleButton = frame.transform.FindChild ("Layout/Content/GamesList/GameSelectionList/Content/DistanceGameToggleButton").gameObject;
						distanceGameToggleButton.GetComponent<Toggle> ().onValueChanged.AddListener ((value) => {
								OnDistanceGameButton (value);
						});
					
						//TargetGame
						GameObject targetGameToggleButton = frame.transform.FindChild ("Layout/Content/GamesList/GameSelectionList/Content/TargetGameToggleButton").gameObject;
						targetGameToggleButton.GetComponent<Toggle> ().onValueChanged.AddListener ((value) => {
								OnTargetGameButton (value);
						});
					

						//Quantity 1
						GameObject quantity1Button = frame.transform.FindChild ("Layout/Content/QuantityList/QuantitySelectionList/Content/Quantity1").gameObject;
						quantity1Button.GetComponent<Toggle> ().onValueChanged.AddListener ((value) => {
								On5Balls (value);
						});
					
						//Quantity 2
						GameObject quantity2Button = frame.transform.FindChild ("Layout/Content/QuantityList/QuantitySelectionList/Content/Quantity2").gameObject;
						quantity2Button.GetComponent<Toggle> ().onValueChanged.AddListener ((value) => {
								On10Balls (value);
						});
					
						//Quantity 3
						GameObject quantity3Button = frame.transform.FindChild ("Layout/Content/QuantityList/QuantitySelectionList/Content/Quantity3").gameObject;
						quantity3Button.GetComponent<Toggle> ().onValueChanged.AddListener ((value) => {
								On25Balls (value);
						});
					
				}
			
			
				/// <summary>
				/// The quantity handlers follow the same rule: only the toggle turning on changes
				/// ballQuantity, and the one turning off is ignored.
				/// </summary>
				private void On5Balls (bool value)
				{
						if (value) {
								this.ballQuantity = Drill.BallQuantity.E5Balls;
						}
				}
			
				private void On10Balls (bool value)
				{
						if (value) {
								this.ballQuantity = Drill.BallQuantity.E10Balls;
						}
				}
			
				private void On25Balls (bool value)
				{
						if (value) {
								this.ballQuantity = Drill.BallQuantity.E25Balls;
						}
				}
			
			
				private void OnPointGameButton (bool value)
				{
						Debug.Log ("OnPointGameButton: " + value);
						if (value) {
								selectedMiniGame = Drill.Type.EPointGame;
								drillPrefab = "Minigames/PointGame";
								descendingOrder = true;
						}
				}
			
				private void OnKeepieUppieButton (bool value)
				{
						Debug.Log ("OnKeepieUppieButton: " + value);
						if (value) {
								selectedMiniGame = Drill.Type.EKeepieUppie;
								drillPrefab = "Street/Exercise/KeepieUppie";
								descendingOrder = true;
						}
				}
			
				private void OnDistanceGameButton (bool value)
				{
						Debug.Log ("OnDistanceGameButton: " + value);
						if (value) {
								selectedMiniGame = Drill.Type.EDistanceGame;
								drillPrefab = "Minigames/DistanceGame";
								descendingOrder = true;
						}
				}
			
				private void OnTargetGameButton (bool value)
				{
						Debug.Log ("OnTargetGameButton: " + value);
						if (value) {
								selectedMiniGame = Drill.Type.ETargetGame;
								drillPrefab = "Minigames/GroundTarget";
								// The target game is the only choice that sets descendingOrder to
								// false; the other three set it to true.
								descendingOrder = false;
						}
				}
			
			
				/// <summary>
				/// Clears Game's minigame flag before hiding, because SetVisible only deactivates
				/// this frame's own object.
				/// </summary>
				private void OnBackButton (GameObject button)
				{
						Game.Instance.MiniGamesMode = false;
						SetVisible (false);
				}
			
				private void OnPlayButton (GameObject button)
				{
						Debug.Log (drillPrefab);
						// drillPrefab is a path under a Resources folder. The prefab is loaded and
						// cloned on each press, so two presses give two separate drill objects.
						GameObject o = UnityEngine.Object.Instantiate (Resources.Load (drillPrefab)) as GameObject;
					
						Debug.Log ("Drill prefab instantiated: " + o);
					
						Drill drill = o.GetComponent<Drill> ();
						// The chosen quantity is written into the Drill component before
						// StartMiniGame receives the object, so it is already in place there.
						drill.ballQuantity = ballQuantity;
					
					
						Game.Instance.StartMiniGame (o);
				}
			
				/// <summary>
				/// Only changes the frame's active state; the selection fields keep their values
				/// across hiding and showing.
				/// </summary>
				public void SetVisible (bool value)
				{
						Debug.Log ("MiniGamesframe.SetVisible: " + value);
						frame.SetActive (value);
					
						if (value) {
						}
				}
			
		}
}
