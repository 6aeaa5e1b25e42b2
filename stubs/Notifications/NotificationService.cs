// Stand-in for the Android local notification plugin: keeps what is scheduled, as the device would.
using System.Collections.Generic;
using UnityEngine;

public class NotificationService
{
	/// <summary>Host side: the events the device holds once a service was started (shared, like the device).</summary>
	public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

	/// <summary>Host side: whether the device's notification service is running.</summary>
	public static bool Running;

	/// <summary>Events created on this object, waiting for StartNotificationService.</summary>
	public readonly List<NotificationParams> Created = new List<NotificationParams>();

	/// <summary>Host side: forgets every scheduled event and stops the service.</summary>
	public static void Reset()
	{
		Scheduled.Clear();
		Running = false;
	}

	public void Init()
	{
	}

	public void SetActivityClassName(string name)
	{
	}

	public void CreateNotificationEvent(NotificationParams param)
	{
		Created.Add(param);
	}

	/// <summary>Schedules the created events and runs the service.</summary>
	public void StartNotificationService()
	{
		Scheduled.AddRange(Created);
		Created.Clear();
		Running = true;
	}

	public void StopNotificationService()
	{
		Running = false;
	}

	public void RemoveAllPreviousNotifications()
	{
		Scheduled.Clear();
		Created.Clear();
	}
}

public class NotificationParams
{
	public int Id;
	public string Ticker;
	public string Message;
	public string SmallIcon;
	public bool Vibrate;
	public bool Sound;
	public string LargeIconPath;
	public int DelayInSeconds;
	public Color NewIconStyleColor;
	public LedParams LEDParameters;

	public NotificationParams(int id, string ticker, string title, string message, string smallIcon)
	{
		Id = id;
		Ticker = ticker;
		Message = message;
		SmallIcon = smallIcon;
	}
}

public class LedParams
{
	public Color Color;
	public int OnMs;
	public int OffMs;

	public LedParams(Color color, int onMs, int offMs)
	{
		Color = color;
		OnMs = onMs;
		OffMs = offMs;
	}
}
