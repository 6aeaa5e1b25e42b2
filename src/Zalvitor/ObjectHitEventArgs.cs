/*
 * Event arguments carrying the GameObject that was hit, set once by the constructor.
 */
using System;
using UnityEngine;

namespace Zalvitor
{
	public class ObjectHitEventArgs : EventArgs
	{
		public GameObject ObjectHit;
		
		public ObjectHitEventArgs(GameObject objectHit)
		{
			ObjectHit = objectHit;
		}
	}
}
