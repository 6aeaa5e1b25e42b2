using UnityEngine;

/// <summary>
/// A target that one ball hit completes. MainLogic hears of it notificationDelay milliseconds
/// later, so the hit can play out first; subclasses react in OnCompleted. Scoring switches the
/// component on and off (GameMode.SetScoring, PresetSplitter), and a disabled target ignores hits.
/// </summary>
public class GenericTargetLogic : MonoBehaviour
{
	protected int notificationDelay = 0;

	private MainLogic ml;
	private GameObject target;
	private bool hit = false;

	void Start ()
	{
		ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();

		// The object that carries the ObjectData is the one reported as completed.
		ObjectData od = Zalvitor.Util.GetObjectData(gameObject);
		if (od)
		{
			target = od.gameObject;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (!enabled || hit)
		{
			return;
		}

		ObjectData od = Zalvitor.Util.GetObjectData(collision.gameObject);
		if (od != null && od.type == ObjectData.ObjectType.ETrajectile)
		{
			hit = true;
			Invoke("NotifyCompletion", notificationDelay / 1000.0f);
		}
	}

	/// <summary>
	/// A target whose scoring was switched off while the notice waited is not completed, and can
	/// be hit again.
	/// </summary>
	void NotifyCompletion()
	{
		if (!enabled || target == null)
		{
			hit = false;
			OnCompleted(false);
			return;
		}

		OnCompleted(true);
		ml.TargetCompleted(target);
	}

	protected virtual void OnCompleted(bool isCompleted)
	{
	}
}
