/*
 * Controls one day marker in a UI list. It caches the root's Icon and Completed children, shows
 * either the icon or the completed panel with its stars, and passes state names to the root's
 * StatePreserver. SetDay must run before SetState(Current), since that case reads the day's
 * challenge flag; the constructor starts at Locked, which never reads the day.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
	public class Mark : System.IDisposable
	{
		public enum State
		{
			Passed = 0,
			Current,
			CurrentInactive,
			Locked
		}

		Day day;
		GameObject image;
		GameObject root;
		GameObject completed;

		public Mark(GameObject dayGameObject)
		{
			this.root = dayGameObject;
			this.image = dayGameObject.transform.FindChild("Icon").gameObject;
			this.completed = dayGameObject.transform.FindChild("Completed").gameObject;

			UpdateContentState(State.Locked);
		}

		public void Refresh() {
			// Looks up Icon and Completed again from root, so that later calls act on the children
			// that exist now.
			this.image = root.transform.FindChild("Icon").gameObject;
			this.completed = root.transform.FindChild("Completed").gameObject;
		}

		public void SetImage(Sprite sprite)
		{
			image.GetComponent<Image>().sprite = sprite;
		}
	
		public void SetState(State state)
		{
			StatePreserver statePreserver = root.GetComponent<StatePreserver>();
			switch(state) {
				case State.Current:
					statePreserver.SetState("IsCurrent");
					break;
			
				case State.CurrentInactive:
					statePreserver.SetState("IsCurrentInactive");
					break;
			
				case State.Locked:
					statePreserver.SetState("IsLocked");
					break;
			
				case State.Passed:
					statePreserver.SetState("IsCompleted");
					break;
			}

			UpdateContentState(state);
		}

		private void UpdateContentState(State state)
		{
			// Current with its challenge completed shows the stars panel, while plain Current
			// shows the icon.
			bool completedIsActive = state == State.Passed || (state == State.Current && day.IsChallegeCompleted);
			completed.SetActive(completedIsActive);
			image.SetActive(!completedIsActive);
		}

		public void SetNumberOfStars(int count)
		{
			Color active = new Color(1,1,1, 1);
			Color notActive = new Color(1, 1, 1, 0.15F);
		
			// Stars up to count stay opaque and the rest fade to 0.15 alpha, so a count of 2
			// lights Star1 and Star2 only.
			completed.transform.FindChild("Star1").gameObject.GetComponent<Image>().color = 
				count >= 1 ? active : notActive;
			completed.transform.FindChild("Star2").gameObject.GetComponent<Image>().color = 
				count >= 2 ? active : notActive;
			completed.transform.FindChild("Star3").gameObject.GetComponent<Image>().color = 
				count >= 3 ? active : notActive;
		}

		public void SetDay(Day day)
		{
			this.day = day;
			root.transform.FindChild ("Value").GetComponent<Text> ().text = day.day.ToString ();
			SetNumberOfStars(day.NumberOfStars);
		}

		public void Dispose()
		{
			GameObject.Destroy(root);
		}
	}
}
