// Stand-in for the glow effect component (shaderGlow): keeps its settings; draws nothing.
using UnityEngine;

public class shaderGlow : MonoBehaviour
{
	public enum allowedModes
	{
		userCallFunctions,
		alwaysOn
	}

	public enum labelModes
	{
		onMouseEnter
	}

	public allowedModes glowMode;
	public labelModes labelMode;
	public string labelToDisplay = "";
	public Color glowColor = Color.white;
	public float glowIntensity = 1f;
	public float glowOpacity = 1f;
	public bool flashing;
	public float flashSpeed = 1f;
	public bool useNormal;
	public bool scaleGlow;
	public bool noOcclusion;

	public void lightOn()
	{
	}

	public void lightOff()
	{
	}
}
