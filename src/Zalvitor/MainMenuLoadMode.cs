/*
 * A game mode whose only work is to load the "MainMenu" Unity scene when it is activated. It
 * ignores updates, input and clicks beyond the base update.
 */
using UnityEngine;

namespace Zalvitor
{
	public class MainMenuLoadMode : GameMode
	{
		public MainMenuLoadMode():base()
		{
		}

		public override void Initialize(MainLogic ml)
		{
		}

		public override void Update(float time)
		{
			base.Update(time);
		}

		public override void OnModeActivated()
		{
			Debug.Log( "MainMenuLoadMode.OnModeActivated" );
			Debug.Log( "Loading unity scene: MainMenu" );
			Application.LoadLevel( "MainMenu" );
		}

		public override bool OnModeDeactivated()
		{
			Debug.Log( "MainMenuLoadMode.OnModeDeactivated" );
			// The base result is not used; deactivation always reports true.
			bool a = base.OnModeDeactivated();
			return true;
        }

		public override void ProcessInput(float time, Vector3 position, bool buttonPressed)
		{
		}

		protected override void ObjectClicked(GameObject gameObject, Vector3 position)
		{
		}
	}
}
