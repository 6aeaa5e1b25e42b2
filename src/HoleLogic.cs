using UnityEngine;

/// <summary>
/// A hole in a target, such as a barrel's opening: a ball entering its trigger counts once, until
/// Restart, and is reported to the HoleTargetLogic above. Its glow comes from a GlowControl below
/// it.
/// </summary>
public class HoleLogic : MonoBehaviour
{
	public bool destroyTrajectile = false;

	private bool hit = false;

	public void Restart()
	{
		hit = false;
		EnableGlow();
	}

	public void EnableGlow()
	{
		GlowControl glowControl = GetComponentInChildren<GlowControl>();
		if (glowControl != null)
		{
			glowControl.StartAnimating();
		}
	}

	public void DisableGlow()
	{
		GlowControl glowControl = GetComponentInChildren<GlowControl>();
		if (glowControl != null)
		{
			glowControl.StopAnimating();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!enabled || hit)
		{
			return;
		}

		ObjectData od = Zalvitor.Util.GetObjectData(other.gameObject);
		if (od != null && od.type == ObjectData.ObjectType.ETrajectile)
		{
			hit = true;
			DisableGlow();

			if (destroyTrajectile)
			{
				Destroy(od.gameObject);
			}

			HoleTargetLogic holeTarget = Zalvitor.Util.GetComponentInThisOrAncestor<HoleTargetLogic>(gameObject);
			if (holeTarget != null)
			{
				holeTarget.NotifyHoleHit(this);
			}
		}
	}
}
