/*
 * Wraps the keep-up popup under PopupManager.KeepyUpRoot. The constructor looks up four named
 * children and starts with only the intro visible, and HideAll deactivates the root and every
 * child.
 */
using UnityEngine;

namespace Zalvitor
{
	public class KeppieUppieUI
	{
		public GameObject Root { get; private set; }
		public GameObject UI { get; private set; }
		public GameObject Intro { get; private set; }
		public GameObject Retry { get; private set; }
		public GameObject TapButton{ get; private set; }
		
		public KeppieUppieUI()
		{
			Root = Game.Instance.PopupManager.KeepyUpRoot;

			// Each named child must exist under the root, since a failed Find leaves nothing to
			// read gameObject from.
			TapButton = Root.transform.Find("TapButton").gameObject;
			UI = Root.transform.Find("Static").gameObject;
			Intro = Root.transform.Find("Intro").gameObject;
			Retry = Root.transform.Find("Retry").gameObject;
			
			Intro.SetActive(true);
			UI.SetActive(false);
			Retry.SetActive(false);
			Root.SetActive(true);
		}
		
		public void HideAll()
		{
			Root.SetActive(false);
			Intro.SetActive(false);
			UI.SetActive(false);
			Retry.SetActive(false);
		}
	}

}
