/*
 * Base for a mini game that its owner steps through a state lifecycle. load starts an additive
 * scene load, or goes straight to Loaded when there is no scene, and poll waits for the scene's
 * root object. start shows the optional splash and marks the game Running, finish hides the splash
 * and on-screen UI and marks it Completed, and unload destroys the scene root it found. Subclasses
 * supply the scene, the splash and the UI choice, and override the per-frame hooks and
 * isCompleted.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
	public abstract class MiniGame
	{
		private GameObject scene;
		
		public enum State
		{
			Unknown,
			Loading,
			Loaded,
			Running,
			Completed,
			Unloaded,
		}

		public MiniGame()
		{
			CurrentState = State.Unknown;
		}

		public State CurrentState { get; private set; }

		public abstract string SceneName { get; }

		public abstract string Description { get; }
		
		protected abstract GameObject Splash { get; }

		/// <summary>
		/// Looked up on each access, so Splash must be non-null and have a ProceedButton child with
		/// a Button.
		/// </summary>
		protected Button ProceedButton	{ get { return Splash.transform.FindChild("ProceedButton").gameObject.GetComponent<Button>(); } }

		protected abstract bool UseOnscreenUI	{ get; }

		public void load()
		{
			scene = null;
			if (SceneName != null)
			{
				Application.LoadLevelAdditive( SceneName );
				CurrentState = State.Loading;
			}
			else
			{
				CurrentState = State.Loaded;
			}
		}

		public void poll ()
		{
			switch (CurrentState)
			{
			case State.Loading : 
				{
					if (scene == null)
					{
						// The additive load completes on a later frame, so the scene counts as
						// loaded only once its TutorialObjects root can be found.
						scene = GameObject.Find( "TutorialObjects" );
						if (scene != null)
						{	
							CurrentState = State.Loaded;
						}
					}
				}
				break;
			}
		}

		public virtual void DialogClosed()
		{
			if (Splash != null)
			{
				Splash.SetActive( false );
			}
			
			if (UseOnscreenUI)
			{
				Game.Instance.PopupManager.TutorialOnscreenUI.SetActive( true );
			}
			
			Game.Instance.PlayerGameObject.GetComponent<Character>().Idle();
		
		}

		private void OnProceedButtonClicked()
		{
			DialogClosed();
		}
		
		public virtual void start( Character character )
		{
			CurrentState = State.Running;
			
			if (Splash != null)
			{
				Splash.SetActive( true );
				// Paired with the RemoveListener in finish, so a start after a finish doesn't add
				// a second handler.
				ProceedButton.onClick.AddListener( OnProceedButtonClicked );
			}

		}

		public virtual void OnTouchBegin(Vector3 pos)
		{

		}

		public virtual void update( float time )
		{

		}

		public virtual void fixedUpdate()
		{

		}


		public virtual void finish()
		{

			if (Splash != null)
			{
				Splash.SetActive( false );
				ProceedButton.onClick.RemoveListener( OnProceedButtonClicked );
			}

			if (UseOnscreenUI)
			{
				Game.Instance.PopupManager.TutorialOnscreenUI.SetActive( false );
			}
			
			CurrentState = State.Completed;
		}

		public void unload()
		{
			if (scene != null)
			{
				Object.Destroy( scene );
				scene = null;
			}

			CurrentState = State.Unloaded;
		}

		/// <summary>
		/// True by default, so a game that doesn't override this finishes on its first Running
		/// update.
		/// </summary>
		public virtual bool isCompleted()
		{
			return true;
		}
	}
}
