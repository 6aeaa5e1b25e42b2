/*
 * Copies fog, ambient, halo, flare and skybox values set in the inspector into Unity's global
 * render settings once at Start, so each scene can carry its own lighting setup.
 */
using UnityEngine;

public class RenderSettings : MonoBehaviour
{
	public bool fog;
	public FogMode fogMode;
	public Color fogColor;
	public float linearFogStart;
	public float linearFogEnd;
	public float fogDensity;
	public Color ambientLight;
	public float haloStrength;
	public float flareStrength;
	public Material skybox;

	public float cameraZLimits = 5f;
	
	void Start ()
	{		
		// The full name is required because this class hides UnityEngine.RenderSettings.
		UnityEngine.RenderSettings.fog = fog;
		UnityEngine.RenderSettings.fogMode = fogMode;
		UnityEngine.RenderSettings.fogColor = fogColor;
		// Fog start and end distances take effect only in linear fog mode, and density only in the
		// exponential modes.
		UnityEngine.RenderSettings.fogStartDistance = linearFogStart;
		UnityEngine.RenderSettings.fogEndDistance = linearFogEnd;
		UnityEngine.RenderSettings.fogDensity = fogDensity;
		UnityEngine.RenderSettings.ambientLight = ambientLight;
		UnityEngine.RenderSettings.haloStrength = haloStrength;
		UnityEngine.RenderSettings.flareStrength = flareStrength;
		UnityEngine.RenderSettings.skybox = skybox;
		}
	void Update ()
	{
	}
}
