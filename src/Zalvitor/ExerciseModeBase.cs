/*
 * Drives an exercise session as a game mode. It shows the exercise UI, links the character's
 * current exercise and the progress-tracker task to the rep and progress display, and tears
 * everything down on deactivation. Initialize must run first, since it caches the UI children the
 * display methods use, and SetCurrentExerciseObject must come before Start, which reads that
 * object. When the character reaches the exercise spot, StartLogic marks the session started. Stop
 * runs once per session and unhooks events only after that mark. Each counted rep ticks the task
 * and drains player energy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Zalvitor {
	public class ExerciseModeBase : GameMode
{
	/// <summary>
	/// Makes Stop run only once per session; Start and OnModeDeactivated clear it.
	/// </summary>
	bool stopped = false;
	/// <summary>
	/// Set by StartLogic once the character reaches the exercise spot; Stop unhooks task and
	/// exercise events only while it is set.
	/// </summary>
	bool exerciseStarted = false;
	
	/// <summary>
	/// Read from the exercise's item definition in Start and taken from player energy once per
	/// counted rep.
	/// </summary>
	protected float energyDecrease;
	
	protected GameObject currentExerciseObject;
	
	protected Task currentTask;
	
	GameObject progressUI;
	GameObject tapButton;
	GameObject reps;
	Progress progress;
	
	public bool ProgressUIEnabled = true;
	/// <summary>
	/// When true, the rep text shows task progress against its target until the target is reached.
	/// </summary>
	public bool RepInfoContainsTarget = true;

	public ExerciseModeBase ()
	{
	}
	protected ExerciseData Data {
		get {
			return currentExerciseObject? currentExerciseObject.GetComponent<ExerciseData>() : null;
		}
	}
	
	protected string ExerciseName {
		get {
			return currentExerciseObject.name;
		}
	}
	
	protected GameObject CurrentExerciseObject {
		get {
			return currentExerciseObject;
		}
	}
	
	protected virtual string TaskName {
		get {
            // The item name is also the key Start uses to look up the progress-tracker task;
            // without ObjectData it is null.
            ObjectData objectData = currentExerciseObject.GetComponent<ObjectData>();
			if (objectData != null) {
				return objectData.Item.Name;
			}
			return null;
		}
	}
	
	protected void SetCurrentRepCount(int count, int repTarget = -1) {
		// Shows the raw count, or task progress against the target while below it: with target 10
		// and task progress 3 the text is "3 of 10", and from 10 on just the count. A repTarget of
		// -1 shows the count.
		int progress = GetRepProgress();
		Text repsText = reps.GetComponent<Text>();
		repsText.text = count.ToString();
			
		if (repTarget != -1 && RepInfoContainsTarget && progress < repTarget) {
			repsText.text = progress.ToString() + " of " + repTarget.ToString();
		}
	}
	
	public void SetCurrentExerciseObject (GameObject exerciseObject)
	{
		Debug.Log ("ExerciseModeBase.SetCurrentExerciseObject");
		
		currentExerciseObject = exerciseObject;
		
		ExerciseData data = currentExerciseObject.GetComponent<ExerciseData>();
        ObjectData objectData = exerciseObject.GetComponent<ObjectData>();
		// && binds tighter than ||, so this reads as: running, or keepie-uppie, or a ball-launcher
		// object; these hide the progress bar.
		if (data != null && data.exerciseType == ExerciseData.ExerciseType.ERunning
		    || data != null && data.exerciseType == ExerciseData.ExerciseType.EKeepieUppie
            || objectData.type == ObjectData.ObjectType.EBallLauncherExercise) {

			Debug.Log ("Disable progress ui");

            // Keepie-uppie keeps its tap button; the other two cases hide it.
            if (data.exerciseType != ExerciseData.ExerciseType.EKeepieUppie) {
                tapButton.SetActive(false);
            }

			progressUI.SetActive(false);
		} else {

			Debug.Log ("enable progress ui");

			tapButton.SetActive(true);
			progressUI.SetActive(true);
			progress = progressUI.transform.FindChild("Value").GetComponent<Progress>();
		}
		
		currentExerciseObject = exerciseObject;
		
		playerGameObject.GetComponent<AnimationEventHandler>().SetExerciseObject(exerciseObject);
	}
	
	
	
	// Use this for initialization
	override public void Initialize (MainLogic ml)
	{
		base.Initialize(ml);
		// UI children are looked up by name under the shared exercise UI; the rep, progress and
		// exercise-object methods all dereference these, so they need Initialize to have run.
		reps = GameMode.exerciseUI.transform.FindChild("Reps").gameObject;
		tapButton = GameMode.exerciseUI.transform.FindChild("TapButton").gameObject;
		progressUI = GameMode.exerciseUI.transform.FindChild("Progress").gameObject;
		progress = progressUI.transform.FindChild("Value").GetComponent<Progress>();
		
		int target = GetRepTarget();
		SetCurrentRepCount(0, target);
	}
	
	void Task_Finished (object sender, EventArgs e)
	{
		OnTrainingCancel();
	}
	
	override public void OnModeActivated ()
	{
		base.OnModeActivated();

		GameMode.trainingUI.SetActive(true);
		
		GameObject cancelButton = GameMode.trainingUI.transform.FindChild("CancelButton").gameObject;
		
		Util.SetButtonEnabled(cancelButton, true);
		
		SetWearingUIEnabled(false);
		
		SetItemIconsEnabled(false);

		GameObject configureCountButton = GameMode.trainingUI.transform.Find("Count").gameObject;
		configureCountButton.SetActive(false);

		GameMode.exerciseUI.SetActive(true);

		// With a count of 0, OnExerciseReps only refreshes the text; no task tick or energy loss.
		OnExerciseProgress(0.0f);
		OnExerciseReps(0);
		
		character.DisallowLongIdle();
		character.Idle();
		
		GameMode.calendarButton.SetActive(false);

		// Paired with the removal in OnModeDeactivated; activating twice without deactivating
		// would run Character_ExerciseLocationReached twice per arrival.
		character.ExerciseLocationReached += Character_ExerciseLocationReached;
	}
	
	override public bool OnModeDeactivated ()
	{
		Debug.Log ("ExerciseMode.OnModeDeactivated");
		
		bool flyBackCamera = base.OnModeDeactivated();
		
		SetItemIconsEnabled(true);

		GameObject configureCountButton = GameMode.trainingUI.transform.Find("Count").gameObject;
		configureCountButton.SetActive(true);
		GameMode.exerciseUI.SetActive(false);

		GameMode.trainingUI.SetActive(false);
		
		character.ExerciseLocationReached -= Character_ExerciseLocationReached;
		exerciseStarted = false;
		stopped = false;
		
		
		
		// The exercise object is owned by this mode and destroyed on every deactivation; a placed
		// gadget is unregistered first.
		Game.Instance.RemoveFromAddedObjects(currentExerciseObject);
		UnityEngine.Object.Destroy(currentExerciseObject);
		
		// idle timer
		
		character.AllowLongIdle();
		
		GameMode.calendarButton.SetActive(true);

		return flyBackCamera;
	}
	
	virtual protected void StartLogic() {
		exerciseStarted = true;
		return;
	}

	void Character_ExerciseLocationReached (object sender, System.EventArgs e)
	{
		Debug.Log ("Character_ExerciseLocationReached");
		
		StartLogic();
		
		OnExerciseProgress(0.0f);
		OnExerciseReps(0);
		
		// Any handler that Start attached is taken off first, so each rep is reported once.
		character.CurrentExercise.RepExecuted -= Exercise_RepExecuted;
		character.CurrentExercise.RepExecuted += Exercise_RepExecuted;
	}
	
	protected void Exercise_RepExecuted (object sender, RepExecutedArguments e)
	{
		OnExerciseReps(e.Count);
	}
	
	void Exercise_Progressed (object sender, ProgressedArguments e)
	{
		OnExerciseProgress(e.Amount);
	}
	
	override protected void ObjectClicked(GameObject gameObject, Vector3 position)
	{
		base.ObjectClicked(gameObject, position);
	
		// project tap pos to plane
		Ray ray = GameMode.mainCamera.ScreenPointToRay(position);
		Vector3 groundPoint = Vector3.zero;
		Plane p = new Plane(Vector3.up, Vector3.zero);
		float dist;
		// The tap ray is cut with the horizontal plane through the origin; if it misses, as when
		// parallel to the plane, the point stays at the origin.
		if(p.Raycast(ray, out dist)){
			 groundPoint = ray.GetPoint(dist);
		}
		
		character.OnTap(groundPoint);

		ExerciseData data = currentExerciseObject.GetComponent<ExerciseData>();
		if (data != null && data.exerciseType == ExerciseData.ExerciseType.ERunning) {
			groundPoint = FlyCameraToPosition(groundPoint);
		}
	}
	
	protected static Vector3 FlyCameraToPosition(Vector3 positionOnXZPlane) {
		GameObject cameraFly = GameObject.Find("CameraFly");
			
		if (GameMode.cameraFlyTempObject == null) {
			GameMode.cameraFlyTempObject = new GameObject();
		}
		
		Transform target = GameObject.Find ("PlacementCameraDummy").transform;
		GameMode.cameraFlyTempObject.transform.position = target.position;
		GameMode.cameraFlyTempObject.transform.rotation = target.rotation;
		GameMode.cameraFlyTempObject.transform.localScale = target.localScale;
		
		// The camera goes to the PlacementCameraDummy pose with only z replaced by the target's z
		// clamped to [-5, 5]: z 8 gives 5, z -2 stays -2.
		float clampedZ = Mathf.Clamp(positionOnXZPlane.z, -5, 5);
		 
		GameMode.cameraFlyTempObject.transform.position = new Vector3(GameMode.cameraFlyTempObject.transform.position.x, GameMode.cameraFlyTempObject.transform.position.y, clampedZ);
		
		CameraController cameraController = cameraFly.GetComponent<CameraController>();
		cameraController.Execute(GameMode.mainCamera, GameMode.mainCamera.transform, GameMode.cameraFlyTempObject.transform, 0.5f);
		
		return positionOnXZPlane;
	}
	
	public override void OnTrainingCancel ()
	{
		base.OnTrainingCancel();
		Stop();
	}
	
	protected void Start() {
		Debug.Log ("ExerciseModeBase.Start");
		
        var data = currentExerciseObject.GetComponent<ObjectData>();
        // energyDecrease comes from the exercises-category item named by the object's
        // itemDefinitionName.
        ItemListDefinition itemDefinition = Game.Instance.GetCategory(Category.Type.EExercises).GetItemByName(data.itemDefinitionName);

        energyDecrease = itemDefinition.EnergyDecrease;
		character.StartExercise(currentExerciseObject);
		
		character.CurrentExercise.RepExecuted += Exercise_RepExecuted;
		character.CurrentExercise.Progressed += Exercise_Progressed;
		
		Debug.Log (@"Setting current task active:" + TaskName);
		
		currentTask = Game.Instance.ProgressTracker.GetTask(TaskName);
		// Without a matching task the exercise still runs, but reps tick nothing and no target is
		// shown.
		if (currentTask != null) {
			currentTask.Progressed += CurrentTask_Progressed;
			currentTask.Finished += CurrentTask_Finished;
		}
		else {
			Debug.Log (@"No such task available: " + TaskName);
		}
		
		stopped = false;
		exerciseStarted = false;

		OnExerciseReps (0);
		
		return;
	}

	void CurrentTask_Progressed (object sender, EventArgs e)
	{
	}
	
	void CurrentTask_Finished (object sender, EventArgs e)
	{
		Stop();
	}

	protected void Stop() 
	{
		// A second Stop, such as a cancel after the task finished, only logs.
		if (stopped) {
			Debug.Log (@"Stopping Exercise, already stopped..");
			return;
		}
		
		Debug.Log (@"Stopping Exercise..");
		
		stopped = true;
		
		// Unhooking happens only after StartLogic; character.StopExercise is called on every first
		// Stop either way.
		if (exerciseStarted) {
			if (currentTask != null) {
				currentTask.Progressed -= CurrentTask_Progressed;
				currentTask.Finished -= CurrentTask_Finished;
			}
			
			character.CurrentExercise.Progressed -= Exercise_Progressed;
			character.CurrentExercise.RepExecuted -= Exercise_RepExecuted;
			
			exerciseStarted = false;
		}
		
		character.StopExercise();

	}
	
	private int GetRepTarget() {
			// Both lookups return -1 unless an exercise object and a task are set.
			int target = -1;
		if (Data != null && currentTask != null) {
			target = currentTask.ProgressTarget;
		}
			return target;
	}
	
	private int GetRepProgress() {
			int progress = -1;
		if (Data != null && currentTask != null) {
			progress = currentTask.Progress;
		}
			return progress;
	}
	
	public virtual void OnExerciseReps (int count)  
	{
		int target = GetRepTarget();
		
		// Each positive count ticks the task by one and drains energyDecrease once, whatever the
		// count: with energyDecrease 2, a count of 5 costs 2 energy.
		if (count > 0) {
			if (currentTask != null) {
				currentTask.Tick(1);
			}
			
			Debug.Log (@"OnExerciseReps, energy decrease: " + energyDecrease);
			
			Game.Instance.Player.AddEnergy(-energyDecrease);
		}
		
		SetCurrentRepCount(count, target);
	}
	
	public virtual void OnExerciseProgress(float progress) {
		this.progress.SetProgress(progress);
	}
	
	public override void OnExerciseCompleted() {
		Debug.Log ("ExerciseMode.OnExerciseCompleted");

		
		// Destroys the equipment instance that ExerciseGeneric.InitExercise spawned, if any.
		if (currentExerciseObject != null && Data.equipmentObject != null) 
		{
			UnityEngine.Object.Destroy(Data.equipmentObject);
		}
		
		character.CurrentExercise.RepExecuted -= Exercise_RepExecuted;
		
		character.OnExerciseCompleted();
		
		mainLogic.EnablePlacementMode();
	}
}
}
