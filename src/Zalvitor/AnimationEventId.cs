namespace Zalvitor
{
	/// <summary>
	/// Ids that animation events pass as an int (see AnimationEventHandler). A kick clip sends
	/// EKick at the moment the foot meets the ball, a header clip EKickHeader.
	/// </summary>
	public enum AnimationEventId
	{
		EKick,
		EKickHeader
	}
}
