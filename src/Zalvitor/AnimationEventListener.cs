/*
 * Callbacks for an animation event id, its start and its end.
 */
namespace Zalvitor
{  

	public interface AnimationEventListener
	{
		void OnAnimationEventId(AnimationEventId id);
		void OnAnimationEventIdStart(AnimationEventId id);
		void OnAnimationEventIdEnd(AnimationEventId id);
	}

}
