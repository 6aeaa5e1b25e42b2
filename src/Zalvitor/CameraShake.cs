/*
 * Shakes the attached transform around the local pose that StartShake captures. While shaking,
 * each frame samples Perlin noise over time into a z offset and applies it as a local position
 * shift plus a small yaw. StopShake puts the captured pose back.
 */
using UnityEngine;

namespace Zalvitor
{
	public class CameraShake : MonoBehaviour
	{
		
		
		public void Awake()
		{
			
		}
		
		private bool shake;
		
		public void Update()
		{
			if (!shake)
			{
				return;
			}
			
			targetPoint = RandomizeNewPoint();
			Update(targetPoint);
		}
		
		private Vector3 targetPoint;
		private Vector3 originalPosition;
		private Quaternion originalOrientation;
		
		/// <summary>
		/// Noise in 0..1 maps to z in -0.5..0.5. For noise 0.75, z is (0.75*2-1)*0.5 = 0.25, which
		/// the private Update turns into a 0.25 shift on z and a -2.5 degree turn about up.
		/// </summary>
		private Vector3 RandomizeNewPoint()
		{
			float scale = 0.5f;
			float speed = 0.1f;
			float z = Mathf.Clamp(Mathf.PerlinNoise(Time.time * speed, 0), 0.0f, 1.0f) * 2.0f - 1.0f;
			return new Vector3(0.0f, 0.0f, z) * scale;
		}
		
		public void StartShake()
		{
			shake = true;
			
			originalPosition = transform.localPosition;
			originalOrientation = transform.localRotation;
			
			targetPoint = RandomizeNewPoint();
			Update(targetPoint);
		}
		
		public void StopShake()
		{
			shake = false;
			
			transform.localPosition = originalPosition;
			transform.localRotation = originalOrientation;
		}
		
		private void Update(Vector3 point)
		{
			transform.localPosition = originalPosition + point;
			transform.localRotation = Quaternion.AngleAxis(point.z * -10.0f, Vector3.up) * originalOrientation;
		}
	}
}
