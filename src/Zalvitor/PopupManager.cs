/*
 * Builds and owns the HUD popups and the top info bar, finding each one in the scene by a fixed
 * path during construction. Callers open or close a popup by passing a PopupType to SetVisible,
 * which forwards to that popup's Open or Close; callers can also use the public fields directly.
 * Update must be called each frame to advance the info bar, and Dispose releases it. Update checks
 * for null, so it does nothing for the bar once Dispose has run.
 */
using UnityEngine;
namespace Zalvitor
{
		public class PopupManager :System.IDisposable
		{
				public enum PopupType
				{
						EChallengeEndFrame,
						EDrillEndFrame,
						EReward,
						ELevelCompletedFrame,
						EIngameFrame,
						EGameOverFrame,
						EVideoQueryPopup,
						EGiftAwardedPopup,
						EStartDayFrame}
			;
				public TopBar Info ;
				public GameObject TutorialRoot;
				public GameObject TutorialIntro ;
				public GameObject TutorialShootingGeneric ;
				public GameObject TutorialShootingLob ;
				public GameObject TutorialShootingSpin ;		
				public GameObject TutorialExercise ;
				public GameObject TutorialTasks ;
				public GameObject TutorialOnscreenUI ;
				public GameObject TutorialOutro ;
				public GameObject KeepyUpRoot ;

				public RewardPopup RewardPopup;
				public ChallengeEndFrame ChallengeEndFrame;
				public StartDayFrame StartDayFrame;
				public LevelCompleted LevelCompletedFrame;
				public GameOverFrame GameOverFrame;
				public IngameFrame IngameFrame;
		
				private MainLogic mainLogic;
				private GameObject popupRoot ;
		
				public PurchasePacksPopup PurchasePacksPopup;
				public PurchaseItemPopup PurchaseItemPopup;
				public UnlockItemPopup UnlockItemPopup;
				public VideoQueryPopup VideoQueryPopup;
				public GiftAwardedFrame GiftAwardedPopup;
		
		        private GameObject purchase;

		        
				/// <summary>
				/// The shared MainLogic is handed on to the popups whose constructors take it:
				/// reward, ingame, item purchase and item unlock. Each of those is built here
				/// before any of them can be shown.
				/// </summary>
				public PopupManager (MainLogic ml)
				{
						mainLogic = ml;
						this.RewardPopup = new RewardPopup (ml);
						this.ChallengeEndFrame = new ChallengeEndFrame ();
						LevelCompletedFrame = new LevelCompleted ();
						this.StartDayFrame = new StartDayFrame ();
						this.GameOverFrame = new GameOverFrame ();
						this.IngameFrame = new IngameFrame (mainLogic);
						Info = new TopBar (GameObject.Find ("HUD/Canvas/Common/Info")) ;
						
						popupRoot = GameObject.Find ("HUD/Canvas/Training/PopupRoot");
				
						purchase = GameObject.Find ("HUD/Canvas/Purchase");
						PurchasePacksPopup = new PurchasePacksPopup ();
						PurchaseItemPopup = new PurchaseItemPopup (mainLogic);
						UnlockItemPopup = new UnlockItemPopup (mainLogic);
						VideoQueryPopup = new VideoQueryPopup ();
						GiftAwardedPopup = new GiftAwardedFrame();
				
						// training
						TutorialRoot = GameObject.Find ("HUD/Canvas/Training/Tutorial") ;
						// GameObject.Find returns only active objects, so these tutorial panels
						// must be active in the scene when the manager is built. Each panel is
						// hidden right after it is found, so none of them shows at start.
						TutorialIntro = GameObject.Find ("HUD/Canvas/Training/Tutorial/Intro") ;
						TutorialIntro.SetActive( false ) ;
						TutorialShootingGeneric = GameObject.Find ("HUD/Canvas/Training/Tutorial/TutorialShootingGeneric") ;
						TutorialShootingGeneric.SetActive( false ) ;

						TutorialShootingLob = GameObject.Find ("HUD/Canvas/Training/Tutorial/TutorialShootingLob") ;
						TutorialShootingLob.SetActive( false ) ;

						TutorialShootingSpin = GameObject.Find ("HUD/Canvas/Training/Tutorial/TutorialShootingSpin") ;
						TutorialShootingSpin.SetActive( false ) ;

						TutorialExercise = GameObject.Find ("HUD/Canvas/Training/Tutorial/TutorialExercise") ;
						TutorialExercise.SetActive( false ) ;

						TutorialTasks = GameObject.Find ("HUD/Canvas/Training/Tutorial/TutorialTasks") ;
			    TutorialTasks.SetActive( false ) ;
				
						TutorialOnscreenUI = GameObject.Find ("HUD/Canvas/Training/Tutorial/TutorialOnScreenUI") ;
			    TutorialOnscreenUI.SetActive( false ) ;
				
						TutorialOutro = GameObject.Find ("HUD/Canvas/Training/Tutorial/Outro") ;
			    TutorialOutro.SetActive( false ) ;

						// The keepie-uppie drill's UI (KeppieUppieUI); it shows and hides itself.
						KeepyUpRoot = GameObject.Find ("HUD/Canvas/Training/KeepyUp") ;

				}
			

				
				
		
				/// <summary>
				/// Maps a popup type to that popup's Open or Close. A type with no case here, such
				/// as EDrillEndFrame, falls out of the switch and changes nothing. The item and
				/// pack purchase popups are not in the enum and are shown through their own
				/// SetVisible methods.
				/// </summary>
				public void SetVisible (PopupType type, bool visible)
				{
						Debug.Log ("PopUpManager.SetVisible: " + type + " - " + visible);
						switch (type) {
						case PopupType.EStartDayFrame:
								if (visible) {
										StartDayFrame.Open ();
								} else {
										StartDayFrame.Close ();
								}
								break;
								
						case PopupType.ELevelCompletedFrame:
								if (visible) {
										LevelCompletedFrame.Open ();
								} else {
										LevelCompletedFrame.Close ();
								}
								break;

						case PopupType.EChallengeEndFrame:
								if (visible) {
										ChallengeEndFrame.Open ();
								} else {
										ChallengeEndFrame.Close ();
								}
								break;

						case PopupType.EReward:
								if (visible) {
										RewardPopup.Open ();
								} else {
										RewardPopup.Close ();
								}
								break;

						case PopupType.EGiftAwardedPopup:
								if (visible) {
										GiftAwardedPopup.Open ();
								} else {
										GiftAwardedPopup.Close ();
								}
								break;
								
						case PopupType.EIngameFrame:
								if (visible) {
										IngameFrame.Open ();
								} else {
										IngameFrame.Close ();
								}		
								break;
								
						case PopupType.EGameOverFrame:
								if (visible) {
										GameOverFrame.Open ();
								} else {
										GameOverFrame.Close ();
								}		
								break;

						case PopupType.EVideoQueryPopup:
								if (visible) {
										VideoQueryPopup.Open ();
								} else {
										VideoQueryPopup.Close ();
								}		
								break;
				
						}
				} 

				/// <summary>
				/// Passes this frame's Time.deltaTime to the info bar, so it should be called once
				/// per frame.
				/// </summary>
				public void Update ()
				{
						if (Info != null) {
								Info.Update (Time.deltaTime) ;
						}
				}


				/// <summary>
				/// Disposes the info bar and drops the reference; Update relies on that null to
				/// skip the bar afterwards.
				/// </summary>
				public void Dispose()
				{
					Info.Dispose() ;
		 			Info = null ;
				}
		}
		
}
