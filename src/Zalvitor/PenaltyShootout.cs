/*
 * Penalty shootout mini game with no scene, splash or on-screen UI, so load takes it straight to
 * Loaded. Its progress is a Phase value: the setter runs leavePhase for the old phase (except
 * None) and enterPhase for the new one. It reports completion only at Phase.Finished.
 */
using UnityEngine;

namespace Zalvitor
{
	public class PenaltyShootout : MiniGame
	{
		
		public PenaltyShootout()
		{
		}

		public override string SceneName{ get { return null; } }
		
		public override string Description{ get { return "Penalty Shootout"; } }
		
		protected override GameObject Splash{ get { return null; } }

		protected override bool UseOnscreenUI	{ get { return false; } }

		private enum Phase
		{
			None,
			Intro,
			WaitForOpponent,
			ReadyToStart,
			ShootPenalty,
			SavePenalty,
			ShowResults,
			Finished
		}

		private Phase currentPhase = Phase.None;

		private Phase CurrentPhase
		{
			get
			{
				return currentPhase;
			}

			set
			{
				if(currentPhase != Phase.None)
				{
					leavePhase(currentPhase);
				}

				currentPhase = value;
				enterPhase(value);
			}
		}

		public override bool isCompleted()
		{
			return CurrentPhase == Phase.Finished;
		}

		public override void start( Character character )
		{
			Debug.Log ("PenaltyShootout.start");

			// The analytics event is sent before base.start marks the game Running.
			Util.NewAnalyticsEvent("MiniGames:PenaltyShootout:Start");

			base.start(character);
		}


		public override void finish()
		{
				base.finish();
		}

		private void leavePhase(Phase phase)
		{
			switch (phase)
			{
			}
		}

		private void enterPhase(Phase phase)
		{
			switch( phase )
			{
			}
		}

		private void fixedUpdatePhase(Phase phase)
		{
			switch(phase)
			{
			}
		}

		private void updatePhase(Phase phase)
		{
			switch(phase)
			{
			}
		}

		public override void fixedUpdate()
		{
			base.fixedUpdate();
			fixedUpdatePhase(CurrentPhase);
		}

		public override void update(float time)
		{
			base.update(time);
			updatePhase(CurrentPhase);
			// Calling fixedUpdate from update runs fixedUpdatePhase on every frame as well as on
			// each physics step.
			fixedUpdate();
		}
	}
}
