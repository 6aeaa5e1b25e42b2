using UnityEngine;

namespace Zalvitor
{
	/// <summary>
	/// Settings on a hat prefab; Player.ApplyHat hides the character's hair when hideHair is set.
	/// </summary>
	public class HatProperties : MonoBehaviour
	{
		public bool hideHair = false;
	}
}
