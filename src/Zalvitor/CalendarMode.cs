using UnityEngine;

namespace Zalvitor
{
    public class CalendarMode : GameMode
    {
        private GameObject calendarScene;
        private GameObject calendarHUD;
        private GameObject characterButton;

        public CalendarMode() 
        {
            ForceTouchProcessing = true;
        }

        public override void Initialize(MainLogic ml)
        {
            base.Initialize(ml);
        }

        public override void Update(float time)
        {
            base.Update(time);
        }

        public override void OnModeActivated()
        {
            base.OnModeActivated();
            Debug.Log("CalendarMode.OnModeActivated" );
            // The first show also builds the day items.
            Game.Instance.Calendar.SetVisible(true);
        }

        /// <summary>
        /// Always reports success, whatever the base returns; the player object is shown again on
        /// leaving.
        /// </summary>
        public override bool OnModeDeactivated()
        {
            Debug.Log("CalendarMode.OnModeDeactivated" );
            bool res = base.OnModeDeactivated();
            Game.Instance.Calendar.SetVisible(false);
            Game.Instance.PlayerGameObject.SetActive(true);
            return true;
        }

        public override void ProcessInput(float time, Vector3 position, bool buttonPressed)
        {
            base.ProcessInput(time, position, buttonPressed);
        }

        protected override void ObjectClicked(GameObject gameObject, Vector3 position)
        {
            base.ObjectClicked(gameObject, position);
        }
    }
}
