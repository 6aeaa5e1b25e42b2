using UnityEngine;

/// <summary>
/// Pulses the glow mesh it sits on through the material's "_Alpha" while animating; stopped, the
/// glow is fully transparent. With autoStartAnimation the pulse starts by itself.
/// </summary>
public class GlowControl : MonoBehaviour
{
	public bool autoStartAnimation = true;
	public float pulsesPerSecond = 1.0f;

	private bool animating = false;
	private float startTime;

	void Start ()
	{
		// Someone may already have started the pulse before Start, so a false flag stops nothing.
		if (autoStartAnimation && !animating)
		{
			StartAnimating();
		}
	}

	void Update ()
	{
		float alpha = 0.0f;
		if (animating)
		{
			// 0..1..0 once per pulse, starting dark.
			alpha = 0.5f - 0.5f * Mathf.Cos((Time.time - startTime) * pulsesPerSecond * 2.0f * Mathf.PI);
		}
		GetComponent<Renderer>().material.SetFloat("_Alpha", alpha);
	}

	public void StartAnimating()
	{
		animating = true;
		startTime = Time.time;
	}

	public void StopAnimating()
	{
		animating = false;
	}
}
