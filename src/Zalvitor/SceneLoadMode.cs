/*
 * Game mode that swaps the playing scene. On activation it removes the current goal object and
 * spawned objects, unloads the scene from the previous activation and starts loading the active
 * one. Each Update then polls for a GameObject named "Scene" and hands it to mainLogic once it
 * exists.
 */
using System;
using UnityEngine;

namespace Zalvitor
{
	public class SceneLoadMode : GameMode
	{
		/// <summary>
		/// Name of the Unity scene loaded by the last activation; empty means there is nothing to
		/// unload yet.
		/// </summary>
		public static string SceneToBeUnloaded = string.Empty;

		public override void Initialize(MainLogic ml)
		{
			base.Initialize(ml);
		}

		public override void Update(float time)
		{
			base.Update(time);
			Debug.Log("SceneLoadMode.Update");
			GameMode.scene = GameObject.Find("Scene");
			if (GameMode.scene != null)
			{
				mainLogic.SceneLoadCompleted(GameMode.scene);
			}
		}

		public override void OnModeActivated()
		{
			base.OnModeActivated();
			Debug.Log("SceneLoadMode.OnModeActivated");
			// The goal object is destroyed only outside mini-games mode.
			if (!Game.Instance.MiniGamesMode) {
				GameObject originalObject = GameObject.Find(Game.Instance.ActiveScene.GoalName);
				UnityEngine.Object.Destroy(originalObject);
			}
			Game.Instance.DestroyObjects();
			Game.Instance.DestroyAddedObjects();
			if (SceneToBeUnloaded != string.Empty)
			{
				Debug.Log("Unloading scene: " + SceneToBeUnloaded);
				mainLogic.UnloadScene(SceneToBeUnloaded);
			}
			Game.Instance.LoadScene();
			// Recorded after LoadScene so the next activation unloads this scene.
			SceneToBeUnloaded = Game.Instance.ActiveScene.UnityScene;
		}

		public override bool OnModeDeactivated()
		{
			Debug.Log("SceneLoadMode.OnModeDeactivated");
			bool flag = base.OnModeDeactivated();
			// Deactivation is always allowed, whatever the base class returns.
			return true;
		}

		public override void ProcessInput(float time, Vector3 position, bool buttonPressed)
		{
			base.ProcessInput(time, position, buttonPressed);
		}

		protected override void ObjectClicked(GameObject gameObject, Vector3 position)
		{
			base.ObjectClicked(gameObject, position);
		}
	}
}
