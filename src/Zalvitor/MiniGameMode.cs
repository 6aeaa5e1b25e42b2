/*
 * Runs the mini-game mode as a small state machine (splash, in progress, completed) on top of
 * GameMode's update and touch hooks. It drives the chosen MiniGame through its lifecycle.
 * Activation hides the usual UI, sets a goal, picks keep-up and begins loading it during the
 * splash. Update counts the splash down, then advances the mini game one lifecycle step per frame.
 * Once the game finishes and unloads, the mode enters ECompleted and switches to main menu load
 * mode.
 */
using UnityEngine;
using System.Collections.Generic;




namespace Zalvitor
{
	class MiniGameMode : GameMode
	{
		private enum MiniGameType
		{
			EKeepieUppie,
			EPenaltyShootout,
		}


		protected enum MiniGameState
		{
			ENotInitialized,
			ELoading,
			ESplash,
			EInProgress,
			ECompleted
		}

		/// <summary>
		/// Both mini games are created up front and keyed by type. A SplashDuration of 0 ends the
		/// splash on the first Update.
		/// </summary>
		public MiniGameMode()
		{
			SplashDuration = 0.0f;
			minigames.Add( MiniGameType.EKeepieUppie, new KeepieUppie() );
			minigames.Add( MiniGameType.EPenaltyShootout, new PenaltyShootout() );
		}
		
		private GameObject splash;
		private GameObject abort;
		private GameObject proceed;
		private MiniGame currentMiniGame;
		
		private Dictionary<MiniGameType, MiniGame> minigames = new Dictionary<MiniGameType, MiniGame>();

		private float splashTimer;
	
	
		public float SplashDuration { get; set; }
		
		/// <summary>
		/// Every assignment, even to the same state, runs stateLeave for the old state (skipped
		/// while it is ENotInitialized) and then stateEnter for the new one.
		/// </summary>
		protected MiniGameState ActiveState
		{
			get { return activeState; }
			set 
			{	
				if (activeState != MiniGameState.ENotInitialized)
				{
					stateLeave( activeState );
				}
				
				activeState = value;
				stateEnter( activeState );
			}
		}

		private MiniGameState activeState;
		
		public override void OnModeActivated()
		{
			base.OnModeActivated();
			
			SetPauseButtonVisible(false);

			Game.Instance.PopupManager.Info.SetVisible( false );
			
			Game.Instance.Calendar.SetCalendarButtonEnabled( false );
			Game.Instance.Calendar.SetInventoryButtonEnabled( false );
			mainLogic.SetItemMenuButtonVisible( false );

			Game.Instance.Calendar.SelectedDay = Game.Instance.ActiveScene.CalendarSchedule.FirstDay();
			
			// set the goal
			SetupNewGoal();

			Game.Instance.BalloonReminder.Disable();

			character.Cancel();
			tasks.Clear();
			
			ActiveState = MiniGameState.ESplash;
			
			currentMiniGame = minigames[MiniGameType.EKeepieUppie];
			// Starts loading here, during the splash; entering EInProgress leaves a game that is
			// still loading to go on.
			startGame( currentMiniGame );

			splash = Game.Instance.PopupManager.MiniGameRoot.transform.FindChild("Splash").gameObject;
			
			if (splash != null)
			{
				splash.SetActive( true );
			}
			
		}

		public override bool OnModeDeactivated()
		{
			bool result = base.OnModeDeactivated();

			if (splash != null)
			{
				splash.SetActive( false );
			}
			
			if (Game.Instance.PopupManager != null)
			{
				Game.Instance.PopupManager.Info.SetVisible( true );
			}

			SetPauseButtonVisible(true);

			Game.Instance.BalloonReminder.Enable();
			
			// Only an in-progress game is finished here, because after ECompleted, finishGame has
			// already unloaded it.
			if (currentMiniGame != null && ActiveState == MiniGameState.EInProgress)
			{
				currentMiniGame.finish();
				currentMiniGame.unload();
			}
			currentMiniGame = null;
			
			return result;
		}
		
		public void SetSwipeGesturesEnabled( bool state )
		{
		}

		protected override void CreateTrajectile( ItemListDefinition data )
		{
			base.CreateTrajectile( data );
			ObjectData objectData = trajectileObject.GetComponent<ObjectData>();
			objectData.singleTargetHit = true;
		}


		public override void TargetCompleted( GameObject target )
		{

		}

		private void startGame( MiniGame game )
		{
			Debug.Log( "Starting game: " + game.Description );
			game.load();
		}

		/// <summary>
		/// Advances one lifecycle step per call, so each transition takes effect on the next frame.
		/// A scene that poll finds is started the frame after, and a game finished this frame is
		/// unloaded the frame after.
		/// </summary>
		private void updateGame( MiniGame game, float time )
		{
			switch ( game.CurrentState )
			{
				case MiniGame.State.Loading : 
				{
					game.poll();
				}
				break;
				
				case MiniGame.State.Loaded : 
				{
					AnimateCamera();
					// start is reached only from Loaded and moves the game to Running, so it runs
					// once each time the game reaches Loaded.
					game.start( character );
				}
				break;
				
				case MiniGame.State.Running : 
				{
					game.update( time );
					
					if (game.isCompleted())
					{
						game.finish();
					}
				}
				break;
				
				case MiniGame.State.Completed :
				{
					finishGame( game );
				}
				break;
			}
		}
		
		private void fixedUpdateGame( MiniGame game, float time )
		{
			switch ( game.CurrentState )
			{
				case MiniGame.State.Running : 
				{
					game.fixedUpdate();
				}
				break;
			}
		}
		
		private void AnimateCamera()
		{
		}

		/// <summary>
		/// Unloads before switching state. Entering ECompleted then hands control to main menu load
		/// mode.
		/// </summary>
		private void finishGame( MiniGame game )
		{
			Debug.Log( "Finishing phase: " + game.Description );
			game.unload();
			
			ActiveState = MiniGameState.ECompleted;
		}

		public override void Update(float time)
		{
			base.Update(time);
			stateUpdate(ActiveState, time);
		}
		
		protected override void TouchBegin( GameObject gameObject, Vector3 position )
		{
			base.TouchBegin( gameObject, position );

			if (currentMiniGame != null)
			{
				currentMiniGame.OnTouchBegin( position );
			}
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			stateFixedUpdate( ActiveState );
		}


		protected void stateEnter(MiniGameState state)
		{
			switch (state)
			{
				case MiniGameState.ENotInitialized:
				{
					
				}
				break;
				
				case MiniGameState.ELoading:
				{
					// transitioning GameObjects
					character.transform.position = new Vector3(10f, 0, 0);
					
					// Assigning inside stateEnter re-enters the setter, which leaves ELoading and
					// enters ESplash before the outer assignment returns.
					ActiveState = MiniGameState.ESplash;
				}
				break;
				
				case MiniGameState.ESplash:
				{
					splashTimer = SplashDuration;
				}
				break;

				case MiniGameState.EInProgress:
				{
					// set Swipe state MouseDown pos, to wait for new swipe 
					swipeState = SwipeState.ESwipeNotStarted;

					// Any state other than Loading, including Loaded, sends the game through load
					// again.
					if (currentMiniGame != null && currentMiniGame.CurrentState != MiniGame.State.Loading)
					{
						startGame( currentMiniGame );
					}

					if (splash != null)
					{
						splash.gameObject.SetActive( false );
					}
				
				}
				break;
				
				case MiniGameState.ECompleted:
				{
					mainLogic.EnableMainMenuLoadMode();
				}
				break;

			}
		}

		protected void stateUpdate(MiniGameState state, float time)
		{
			switch (state)
			{
				case MiniGameState.ESplash:
				{
					// Once the timer goes negative, this branch does nothing until ESplash is
					// entered again. For example, SplashDuration 2 with 0.5 s frames counts 2,
					// 1.5, 1, 0.5, 0 and drops below zero on the fifth update.
					if (splashTimer >= 0.0f)
					{
						splashTimer -= Time.deltaTime;
						if (splashTimer < 0.0f)
						{
							// Logic scripts are enabled here as play begins and disabled again
							// when ECompleted is left.
							Game.Instance.EnableLogicScriptsInChallenge();
							ActiveState = MiniGameState.EInProgress;
						}
					}
				}
				break;
				
				case MiniGameState.EInProgress:
				{
					if (currentMiniGame != null)
					{
						updateGame( currentMiniGame, Time.deltaTime );
					}
					
				}
				break;
			}			
		}
		
		protected void stateFixedUpdate( MiniGameState state )
		{
			switch (state)
			{
				// Physics steps reach the mini game only while the mode is in progress, and
				// through fixedUpdateGame only while the game is Running.
				case MiniGameState.EInProgress:
				{
					if (currentMiniGame != null)
					{
						fixedUpdateGame( currentMiniGame, Time.deltaTime );
					}
				}
				break;
			}
		}
		
		protected void stateLeave(MiniGameState state)
		{
			switch (state)
			{
				case MiniGameState.ESplash:
				{
				}
				break;
				
				case MiniGameState.ECompleted:
				{
					Game.Instance.DisableLogicScriptsInChallenge();
				}
				break;
			}
		}
		
	}
}
