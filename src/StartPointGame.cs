/*
 * Instantiates the point-game prefab from Resources that matches the active scene name. It turns
 * on heading logic and turns off completion, and destroys the instance with this component.
 */
using UnityEngine;
using Zalvitor;

public class StartPointGame : MonoBehaviour
{
	GameObject pointGame;

	// Use this for initialization
	void Start ()
	{
		// Only these three scene names load a prefab; for any other name pointGame stays null.
		if (Game.Instance.ActiveScene.Name == "Playground")
		{
			pointGame = Instantiate(Resources.Load("Stadium/Gadgets/PointGame_Playground")) as GameObject;
		}
		else if (Game.Instance.ActiveScene.Name == "Stadium")
		{
			pointGame = Instantiate(Resources.Load("Stadium/Gadgets/PointGame_Stadium")) as GameObject;
		}
		else if (Game.Instance.ActiveScene.Name == "Street")
		{
			pointGame = Instantiate(Resources.Load("Stadium/Gadgets/PointGame_Street")) as GameObject;
		}

		PointGameLogic pgl = pointGame.GetComponent<PointGameLogic>();
		pgl.headingLogicEnabled = true;
		pgl.completionEnabled = false;
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void OnDestroy()
	{
		Destroy(pointGame);
	}
}
