/*
 * A game mode that makes the player character look at the main camera while it is active and stops
 * that on deactivation. Input is ignored.
 */
using UnityEngine;

namespace Zalvitor
{
	public class MainMenuMode : GameMode
	{
		GameObject menuHandler;

		public MainMenuMode():base()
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
			Character character = Game.Instance.PlayerGameObject.GetComponent<Character>();
			character.LookAtEnabled = true;
			character.LookAtObject = Camera.main.gameObject;
        }

		public override bool OnModeDeactivated()
		{
			Debug.Log( "MainMenuMode.OnModeDeactivated" );
			// Deactivation returns true whatever the base call reports.
			bool a = base.OnModeDeactivated();

			Character character = Game.Instance.PlayerGameObject.GetComponent<Character>();
			character.LookAtEnabled = false;

			return true;
        }

		public override void ProcessInput(float time, Vector3 position, bool buttonPressed)
		{
		}
	}
}
