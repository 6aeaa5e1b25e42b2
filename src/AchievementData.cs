/*
 * Tracks local progress for one achievement and reports it to the active social platform.
 * HandleEvent advances the progress according to the achievement type, then reportProgress sends
 * it, but only when the local user is authenticated. Incremental achievements count steps until
 * they reach the required total, while single-shot achievements complete on their first event.
 * SyncWithIAchievement pulls the platform's stored percentage back into currentStep.
 */
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using UnityEngine;

public class AchievementData
{
    public string id;
    public string param = String.Empty;
    public int steps;
    public bool completed = false;
    public int currentStep = 0;
    public AchievementManager.AchievementEvent aEvent;
    public AchievementManager.AchievementType aType;
    public IAchievement achievement;

    public AchievementData(string id, AchievementManager.AchievementType aType, AchievementManager.AchievementEvent aEvent,
                           int steps, string p = "")
    {
        this.id = id;
        this.steps = steps;
        this.aEvent = aEvent;
        this.aType = aType;
        this.param = p;
    }

    /// <summary>
    /// Copies only the definition; the copy starts with no progress, no completion and no linked
    /// achievement.
    /// </summary>
    public AchievementData Clone() { return new AchievementData(id, aType, aEvent, steps, param); }

    public void HandleEvent(string p = "")
    {
        switch (aType) {
        case AchievementManager.AchievementType.EIncremental: //Handle incremental type achievement.
            currentStep++;
            // Completion is set only on exact equality, so events past the total keep raising
            // currentStep without changing completed.
            if (currentStep == steps)
                completed = true;
            break;
        case AchievementManager.AchievementType.ESingleshot: //Handle singleshot type achievement.
            completed = true;
            break;
        }
        reportProgress();
    }

    private void reportProgress()
    {
        if (!Social.localUser.authenticated)
            return;

        switch (aType) {
        case AchievementManager.AchievementType.EIncremental: //Handle incremental type achievement.
            reportIncrementalProgress();
            break;
        case AchievementManager.AchievementType.ESingleshot: //Handle singleshot type achievement.
            reportSingleshotProgress();
            break;
        }
    }

    private void reportIncrementalProgress()
    {
        if (Social.Active == null)
            return;
        // Incremental reports go through IncrementAchievement, which adds one step; on any
        // platform other than Play Games nothing is sent.
        var playGamesPlatform = (Social.Active as GooglePlayGames.PlayGamesPlatform);
        if (playGamesPlatform != null)
            playGamesPlatform.IncrementAchievement(id,1,
                             (success => Debug.Log ("Achievement progress report: " + success)));
    }

    private void reportSingleshotProgress()
    {
        if (Social.Active == null)
            return;
        // Single-shot achievements are always reported as 100 percent complete.
        Social.Active.ReportProgress(id, 100, (success => Debug.Log ("Achievement progress report: " + success)));
    }
    
    public void SyncWithIAchievement(IAchievement achievement)
    {
        this.achievement = achievement;
        // Converts percent to steps, rounded to the nearest step: for example, 50% of 5 steps
        // gives 2.5 + 0.5 = 3.0, which becomes 3.
        int nc = (int)(achievement.percentCompleted/100.0*this.steps + 0.5);
        // Progress only ever moves forward, so local steps that are ahead of the platform are
        // kept.
        if (nc > currentStep) {
            currentStep = nc;
            if (currentStep == steps)
                completed = true;
        }
    }
}
