/*
 * Receives animation events by method name from the character's clips and forwards them to
 * MainLogic, to the Character on the player object, to the current ExerciseBase or to the sound
 * handler. MainLogic is looked up in Start by the MainGameLogic object name. The exercise base and
 * exercise object must be set from outside before the events that use them fire.
 */
using UnityEngine;

namespace Zalvitor {
public class AnimationEventHandler : MonoBehaviour
{
    private MainLogic ml;
    private ExerciseBase eb;

    private GameObject exerciseObject;

    private int footStep = 0;

    // Use this for initialization
    void Start()
    {
        ml = GameObject.Find ("MainGameLogic").GetComponent<MainLogic>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetExerciseBase(ExerciseBase eb) 
    {
        this.eb = eb;
    }

    /// <summary>
    /// The integer from the clip is cast to AnimationEventId, and nothing happens until
    /// SetExerciseBase has supplied a target.
    /// </summary>
    void OnKeepieUppieAnimationEvent(int animId) {
        if (eb != null) {
            eb.OnAnimationEventId((AnimationEventId)animId);
        }
    }

    public void SetExerciseObject(GameObject gameObject)
    {
        exerciseObject = gameObject;
    }


    void OnExerciseStartAnimationEnded()
    {
        Game.Instance.PlayerGameObject.GetComponent<Character>().OnExerciseStartAnimationEnded();
    }

    /// <summary>
    /// Uses the object passed to SetExerciseObject. A drop clears that object, so each grab needs a
    /// fresh SetExerciseObject call.
    /// </summary>
    void OnExerciseGadgetGrab()
    {
        exerciseObject.GetComponent<ExerciseData>().equipmentObject.GetComponent<ExerciseGadgetInit>().Enable();
    }

    void OnExerciseGadgetDrop()
    {
        exerciseObject.GetComponent<ExerciseData>().equipmentObject.GetComponent<ExerciseGadgetInit>().Disable();
        exerciseObject = null;

    }

    public void OnMenuButtonDown()
    {
        Debug.Log ("AEH.OnMenuButtonDown");
        ml.HideMenuButton();
    }

    public void OnExerciseCompleted()
    {
        Debug.Log("AnimationEventHandler.OnExerciseCompleted");
        ml.OnExerciseCompleted();
    }

    void OnGadgetExerciseCompleted()
    {


        ml.OnExerciseCompleted();

    }

    void OnBallKicked()
    {
        ml.OnBallKicked();
    }
    
    void OnKickEnded()
    {
        ml.OnKickEnded();
    }

    // Character.OnGetUp takes the same event; the active mode's OnGetUp calls it again directly.
    void OnGetUp()
    {
        ml.OnGetUp();
    }


     
    void OnNormalIdleStarted()
    {
        Game.Instance.PlayerGameObject.GetComponent<Character>().UpdateIdle(); 
    }

    void OnHandClap()
    {
        ml.OnHandClap();
    }

    void OnWipingSweat()
    {
        Game.Instance.SoundHandler.OnWipingSweat();
    }

    void OnCelebrationEnded()
    {
    }

    void OnHeaderEnded()
    {
        ml.OnHeaderEnded();
    }

    void OnBeDisappointedEnded()
    {
    }

    void OnPushUp(int number)
    {
        
    }

    void OnPushUpsStarted()
    {
    }

    void OnFootStep()
    {
        // Grass scenes alternate left and right foot sounds, with XOR by 1 flipping footStep
        // between 0 and 1; other scenes use a single street sample.
        if (Game.Instance.ActiveScene.Name == "Playground" || Game.Instance.ActiveScene.Name == "Stadium")
        {
            Game.Instance.SoundHandler.play (footStep == 0 ? "LeftFeetOnGrass" : "RightFeetOnGrass", 1.0f, false, false);
            footStep ^= 1;
        }
        else 
        {
            Game.Instance.SoundHandler.play ("FootStepOnStreet", 1.0f, false, false);
        }
    }

    void OnBagPickup()
    {
        Character character = Game.Instance.PlayerGameObject.GetComponent<Character>();
        character.OnBagPickupEvent();
    }

    void OnBagDrop()
    {
        Game.Instance.PlayerGameObject.GetComponent<Character>().OnBagDropEvent();
    }

    void OnTurnEnded()
    {
        Game.Instance.PlayerGameObject.GetComponent<Character>().OnTurnEnded();
    }
}
}
