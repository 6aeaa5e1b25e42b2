using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A target made of the HoleLogic holes under it; it is completed when a ball has gone through
/// every hole. In the barrel drill (bgl set) the hit goes to BarrelGameLogic, otherwise to
/// MainLogic as a completed target.
/// </summary>
public class HoleTargetLogic : MonoBehaviour
{
	public BarrelGameLogic bgl;

	private MainLogic ml;
	private List<HoleLogic> holesLeft = new List<HoleLogic>();
	private bool initialized = false;

	void Start ()
	{
		ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();

		// BarrelGameLogic initializes its barrel before Start; that count is kept.
		if (!initialized)
		{
			Initialize();
		}
	}

	/// <summary>
	/// Counts every hole under the target as not yet hit.
	/// </summary>
	public void Initialize()
	{
		initialized = true;
		holesLeft.Clear();
		holesLeft.AddRange(GetComponentsInChildren<HoleLogic>());
	}

	public void NotifyHoleHit(HoleLogic hole)
	{
		if (!enabled)
		{
			return;
		}

		holesLeft.Remove(hole);
		if (holesLeft.Count > 0)
		{
			return;
		}

		// Done until initialized again, so late balls are not counted twice.
		enabled = false;
		if (bgl != null)
		{
			bgl.NotifyOnTargetHit(gameObject);
		}
		else
		{
			ObjectData od = Zalvitor.Util.GetObjectData(gameObject);
			ml.TargetCompleted(od.gameObject);
		}
	}
}
