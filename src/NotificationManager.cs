/*
 * Schedules three delayed local notifications, each with a randomly picked text set, through a
 * NotificationService the manager owns. Building the manager initialises the service, removes all
 * earlier notifications and stops the service. ScheduleNotification then creates one event per
 * delay and restarts the service only after every event has been created.
 */
using UnityEngine;

public class NotificationManager
{
	NotificationService notificationService = new NotificationService();
	public NotificationManager()
	{
		Initialize ();
		ClearLocalNotifications ();
	}

	class NotificationInfo
	{
		public string Icon { get; set; }

		public string Title { get; set; }

		public string Text { get; set; }
	}
	public void Initialize()
	{
		notificationService.Init();
	}
	public void ClearLocalNotifications()
	{
		notificationService.RemoveAllPreviousNotifications();
		notificationService.StopNotificationService();
	}
	public void ScheduleNotification()
	{
		NotificationInfo[] displayTexts = new NotificationInfo[]
		{ 
			new NotificationInfo{Icon ="icon1", Title = "Hey, I'm ready to play again!", Text = "Click here to play!" },
				new NotificationInfo{Icon ="icon2", Title = "Hey, Let's hit the field!", Text = "Click here to play!"},
			new NotificationInfo{Icon ="icon3", Title = "Come back, it's time to shoot some goals.", Text = "Click here to play!"},
				new NotificationInfo{Icon ="icon1", Title = "Come back, I need some practice!", Text = "Click here to play!"},
			new NotificationInfo{Icon ="icon2", Title = "Hey, come back to play!", Text = "Click here to play!"},
			new NotificationInfo{Icon ="icon3", Title = "Hey, how about a little training session?", Text = "Click here to play!"},
			new NotificationInfo{Icon ="icon2", Title = "Hey, how about a few shots?", Text = "Click here to play!"}
		}; 
		// Delays in seconds: 7200 is two hours, 86400 is one day and 172800 is two days.
		int[] Timings = new int[]{ 7200,1 * 24 * 60 *60, 2 *24 * 60 *60 };
		for (int i = 0; i < Timings.Length; i++)
		{
			var time = Timings[i];
			// Random.Range with integer bounds excludes the upper bound, so the index falls in 0
			// to 6; each draw is independent, so a text set can repeat.
			var textSet = displayTexts[Random.Range(0, displayTexts.Length)];
			notificationService.SetActivityClassName("com.unity3d.player.UnityPlayerActivity");
			// Notification ids are i + 1, giving 1, 2 and 3, one per delay.
			var param=new NotificationParams(i+1,"Willy The Striker",textSet.Title,textSet.Text,textSet.Icon);
			param.Vibrate=true;
			param.LargeIconPath=textSet.Icon;
			param.DelayInSeconds=time;
			param.Sound=true;
			param.NewIconStyleColor = Color.clear;
			param.LEDParameters = new LedParams(Color.green, 1000, 1000);
			notificationService.CreateNotificationEvent(param);
		}
		// The service is started only after all three events are created.
		notificationService.StartNotificationService();
	}
}
