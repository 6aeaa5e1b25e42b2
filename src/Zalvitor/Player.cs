/*
 * Holds one player's saved progress and drives how it shows on the character model. Coins, cash,
 * XP, energy, owned items and the selected ball, shoes, uniform and hat mark the data as changed
 * when written, and many of them raise the matching event. Skill and Power are ratios rebuilt by
 * RecalculateSkillData, which walks every scene's calendar days. Energy scales the effective skill
 * and power values that gameplay reads. The Apply* methods turn the owned and selected items into
 * child objects, materials and active nodes under a character GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Zalvitor
{
    [System.Serializable]
    public class Player
    {
        /// <summary>
        /// Upper bound for energy, and also the full item Condition that ConsumeItem and
        /// RestoreItem work against.
        /// </summary>
        public const float MAX_ENERGY_LEVEL = 100f;

        /// <summary>
        /// Every event is raised with this Player as sender and EventArgs.Empty; a null handler is
        /// skipped, so nothing needs to subscribe.
        /// </summary>
        public EventHandler CoinsChanged;
        public EventHandler CashChanged;
        public EventHandler EnergyChanged;
        public EventHandler XPChanged;
        public EventHandler SkillChanged;
        public EventHandler EffectiveSkillChanged;
        public EventHandler PowerChanged;
        public EventHandler LevelChanged;
        public EventHandler TrajectileChanged;

        public Player()
        {
            // Raised before the three Selected* assignments below, each of whose setters calls
            // Game.Instance.SaveGameData.
            Game.Instance.Data.DoNotAllowSave = true;

            SelectedTrajectile = Game.Instance.GetCategory(Category.Type.EBalls).GetItemByName("Old Football");
            SelectedShoes = Game.Instance.GetCategory(Category.Type.EShoes).GetItemByName("Sneakers (Black)");
            SelectedUniform = Game.Instance.GetCategory(Category.Type.EUniforms).GetItemByName("Uniform Default");

            // Every category and item in the game is visited once, so ownership is seeded from
            // each item's own state.
            foreach(Category category in Game.Instance.Categories)
            {
                foreach(ItemListDefinition item in category.items)
                {
                    // Items already in use, available or unlocked start out owned; AddOwnedItem throws on
                    // a duplicate name.
                    if(item.state == ItemListDefinition.ItemState.EInUse || item.state == ItemListDefinition.ItemState.EAvailable || item.state == ItemListDefinition.ItemState.EUnlocked)
                        AddOwnedItem(item);
                }
            }
        }

        /// <summary>
        /// The cached values below are filled only by RecalculateSkillData, and Skill, Power,
        /// MaxStarCount and CurrentStarCount read them rather than walking the scenes each time.
        /// </summary>
        private int xp = 0;
        private int cachedStarsExecutedTotal = 0;
        private int cachedStarsMaxCount = 0;
        private float cachedMaxSkillValue = 0;
        private float cachedSkillValue = 0;
        private float cachedMaxPowerValue = 0;
        private float cachedPowerValue = 0;
        private bool tutorialCompleted = false;
        private bool adsDisabled = false;

        public int VideosToWatch;
        private bool persistentSkillEnabled = false;

        // Constants!
        static public float HorizontalAccuracy = 5.0f;
        static public float VerticalAccuracy = 5.0f;

        static public float MinimumSpinForce = 7.5f;
        static public float MaximumSpinForce = 12.5f;

        /// <summary>
        /// Energy deltas are negative so they can be passed straight to AddEnergy; at -0.025 per
        /// second a full 100 drains in 4000 seconds, and each kick takes 0.9.
        /// </summary>
        static public float EnergyConsumptionPerSecond = -0.025f;
        static public float EnergyConsumptionExercisePerSecond = -0.25f;
        static public float EnergyConsumptionPerKick = -0.9f;

        private float nrg = 100f;

        public int AdDelayTimer = 180;
        public int GiftDelayTimer = 1800;
        private float persistentSkillValue = 0.5f;

        public bool WelcomeBack = false;

        public bool TutorialCompleted
        {
            get { return tutorialCompleted; }
            set { tutorialCompleted = value; dataChanged = true; }
        }

        public bool AdsDisabled
        {
            get { return adsDisabled; }
            set { adsDisabled = value; dataChanged = true; }
        }

        private bool nrgConsumptionEnabled = true;

        /// <summary>
        /// While enabled, EffectiveSkill returns this fixed value and ignores skill, energy and
        /// gear; EffectivePower is not affected.
        /// </summary>
        public void EnablePersistentSkill(float value)
        {
            persistentSkillEnabled = true;
            persistentSkillValue = value;
        }

        public void DisablePersistentSkill()
        {
            persistentSkillEnabled = false;
        }

        /// <summary>
        /// Combines earned skill, current energy and the selected ball and shoes into the value
        /// gameplay uses, kept within 0 to 1.
        /// </summary>
        public float EffectiveSkill
        {
            get 
            {
                if(persistentSkillEnabled)
                    return persistentSkillValue;

                // Example: Skill 0.6 at energy 50 gives 0.6 * 0.5 = 0.3; a ball with skillUpgrade
                // 0.1 lifts it to 0.4.
                float ret = Skill * NrgMultiplier;

                if (SelectedTrajectile != null)
                    ret += SelectedTrajectile.skillUpgrade;

                if (SelectedShoes != null)
                    ret += SelectedShoes.skillUpgrade;

                return Mathf.Clamp(ret, 0f, 1f);
                
            }
        }

        /// <summary>
        /// Unlike EffectiveSkill, the powerUpgrade of every owned item is added, whether or not it
        /// is selected.
        /// </summary>
        public float EffectivePower
        {
            get
            {
                float ret = Power * NrgMultiplier;

                foreach(ItemListDefinition item in ownedItems.Values)
                    ret += item.powerUpgrade;

                return Mathf.Clamp(ret, 0f, 1f);
            }
        }

        /// <summary>
        /// Writing XP marks the data changed and raises XPChanged even when the value is the same.
        /// </summary>
        public int XP
        {
            get { return xp; }
            set { xp = value; dataChanged = true; if (XPChanged != null) XPChanged(this, EventArgs.Empty);}
        }

        /// <summary>
        /// Share of the total available power gain that has been earned, using the sums cached by
        /// RecalculateSkillData.
        /// </summary>
        public float Power
        {
            get { return cachedPowerValue / cachedMaxPowerValue; }
        }

        public float Skill
        {
            get { return cachedSkillValue / cachedMaxSkillValue;}
        }

        /// <summary>
        /// Flattens scene and day into one number with 30 days per scene; scene 2, day 5 gives 5 +
        /// 2 * 30 = 65.
        /// </summary>
        public int CurrentLevel
        {
            get 
            { 
                if( Day != -1 && CurrentSceneIndex != -1 )
                    return Day + (CurrentSceneIndex * 30);

                return 0;
            }
        }

        /// <summary>
        /// Counts full star slots for every level before the current one, then one more slot if the
        /// current day already has a completed challenge or any stars.
        /// </summary>
        public int MaxStarCountFromStartToCurrentLevel
        {
            get
            {
                // Example: level 65 contributes 65 * MAX_NUMBER_OF_STARS before the current day is
                // checked.
                int ms = CurrentLevel * Challenge.MAX_NUMBER_OF_STARS;
                if( Day != -1 && currentSceneIndex != -1 )
                {
                    Scene scene = Game.Instance.GetScene(currentSceneIndex);
                    Day day = scene.CalendarSchedule.days.ElementAt(Day);
                    if (day.IsChallegeCompleted || day.NumberOfStars > 0)
                        ms += Challenge.MAX_NUMBER_OF_STARS;
                }

                return ms;
            }
        }

        public int MaxStarCount
        {
            get { return cachedStarsMaxCount; }
        }

        public int CurrentStarCount
        {
            get { return cachedStarsExecutedTotal; }

        }

        /// <summary>
        /// Rebuilds every cached skill, power and star total from scratch over all scenes and days,
        /// then reports only what changed.
        /// </summary>
        public void RecalculateSkillData()
        {
            // Old Skill and Power are read before the caches are zeroed, because both are computed
            // from those caches.
            float currentSkill = Skill;
            float currentPower = Power;
            cachedMaxSkillValue = 0;
            cachedMaxPowerValue = 0;
            cachedSkillValue = 0;
            cachedPowerValue = 0;

            int currentStarsExecuted = cachedStarsExecutedTotal;
            int currentStarsMax = cachedStarsMaxCount;

            cachedStarsExecutedTotal = 0;
            cachedStarsMaxCount = 0;

            // Every day counts MAX_NUMBER_OF_STARS toward the maximum, including days that
            // CalculateSkillValuesFromDay skips.
            for (int sceneIndex = 0; sceneIndex < Game.Instance.GetNumberOfScenes(); sceneIndex++)
            {
                Scene scene = Game.Instance.GetScene(sceneIndex);

                for (int dayIndex = 0; dayIndex < scene.CalendarSchedule.days.Count; dayIndex++)
                {
                    Day day = scene.CalendarSchedule.days.ElementAt(dayIndex);
                    CalculateSkillValuesFromDay(sceneIndex, dayIndex, day);
                    cachedStarsMaxCount += Challenge.MAX_NUMBER_OF_STARS;
                    cachedStarsExecutedTotal += day.NumberOfStars;
                }
            }

            // SkillChanged also fires when only the star totals moved, so listeners showing stars
            // can share this event.
            if(currentSkill != Skill || currentStarsExecuted != cachedStarsExecutedTotal || currentStarsMax != cachedStarsMaxCount )
            {
                if (SkillChanged != null)
                    SkillChanged(this, EventArgs.Empty);
            }

            if(currentPower != Power)
            {
                if (PowerChanged != null)
                    PowerChanged(this, EventArgs.Empty);
            }
            
            // The leaderboard receives the new star total only when the earned stars differ from
            // before the rebuild.
            if(currentStarsExecuted != cachedStarsExecutedTotal)
                Game.Instance.LeaderboardManager.TriggerEvent(LeaderboardManager.LeaderboardEvent.EStarsGranted, cachedStarsExecutedTotal, string.Empty);
        }

        /// <summary>
        /// Adds one day's share of the skill and power totals; the maximum always grows by each
        /// task item's full gain.
        /// </summary>
        private void CalculateSkillValuesFromDay(int sceneIndex, int dayIndex, Day day)
        {
            // A day lacking a challenge or task list adds nothing to either the earned or the
            // maximum totals.
            if (day.challenge == null || day.dailyTasks == null)
                return;

            Mark.State dayState = GameData.GetDayState(this, sceneIndex, dayIndex);
            // Earned gains are scaled by the share of stars won; with half the maximum stars,
            // ratio is 0.5 and an item with accuracyGain 0.2 adds 0.1 earned against 0.2 maximum.
            float ratio = day.challenge.NumberOfStars / (float)Challenge.MAX_NUMBER_OF_STARS;

            foreach (Task task in day.dailyTasks.Values)
            {
                // Each task is matched to an item by the task's Name; tasks with no matching item
                // add nothing.
                ItemListDefinition item = Game.Instance.GetItemByName(task.Name);

                if (item != null)
                {
                    // The maximum always counts the full gain, so days not yet in the Passed state
                    // still lower the Skill and Power ratios.
                    cachedMaxSkillValue += item.accuracyGain;
                    if (dayState == Mark.State.Passed)
                        cachedSkillValue += ratio * item.accuracyGain;

                    cachedMaxPowerValue += item.powerGain;
                    if (dayState == Mark.State.Passed)
                        cachedPowerValue += ratio * item.powerGain;
                }

            }
        }

        /// <summary>
        /// Maps energy 0..100 to a factor from 0.1 to 1: energy 50 gives 0.5, while energy 5 gives
        /// 0.05, raised to the 0.1 floor.
        /// </summary>
        private float NrgMultiplier
        {
            get { return Mathf.Clamp((Nrg * 0.01f), 0.1f, 1f); }
        }

        /// <summary>
        /// The flag is set before the write because the Nrg setter discards writes while
        /// consumption is off.
        /// </summary>
        public void EnableEnergyConsumption(float energy)
        {
            nrgConsumptionEnabled = true;
            Nrg = energy;
        }

        /// <summary>
        /// Energy is filled before the flag is cleared; in the reverse order the setter would
        /// ignore the refill.
        /// </summary>
        public void DisableEnergyConsumption()
        {
            Nrg = MAX_ENERGY_LEVEL;
            nrgConsumptionEnabled = false;
        }

        /// <summary>
        /// Writes are clamped to 0..MAX_ENERGY_LEVEL and mark the data changed.
        /// </summary>
        public float Nrg
        {
            get { return nrg; }
            set 
            { 
                // While consumption is disabled every write is ignored, AddEnergy's included.
                if(nrgConsumptionEnabled)
                {

                    float current = nrg;

                    nrg = Mathf.Clamp(value, 0f, MAX_ENERGY_LEVEL);
                    dataChanged = true;

                    // Events fire only when the rounded whole value changes: going from 100 to
                    // 99.975 keeps both at 100, so listeners are not called each frame for tiny
                    // drains.
                    int nrgInt = Convert.ToInt32(nrg);
                    int currentInt = Convert.ToInt32(current);

                    if (currentInt != nrgInt)
                    {
                        if (EnergyChanged != null)
                            EnergyChanged(this, EventArgs.Empty);

                        if(EffectiveSkillChanged != null)
                            EffectiveSkillChanged(this, EventArgs.Empty);

                    }
                }
                else
                {
                    Debug.Log("Player energy consumption disabled!");
                }
            }
        }

        /// <summary>
        /// Adds a signed amount (the consumption constants are negative), then passes the resulting
        /// level to the balloon reminder.
        /// </summary>
        public void AddEnergy(float energy)
        {
            float final = nrg + energy;
            Nrg = final;
            Game.Instance.BalloonReminder.EnergyUsedHint(nrg);
        }

        /// <summary>
        /// Assigning Coins directly raises no CoinsChanged; AlterCoins does.
        /// </summary>
        public int Coins
        {
            get { return coins; }
            set { coins = value; dataChanged = true; }
        }

        private int coins = 1000;

        /// <summary>
        /// Applies a signed delta, so a negative amount spends coins; the balance is not checked
        /// against zero here.
        /// </summary>
        public void AlterCoins(int coins)
        {
            this.coins += coins;
            dataChanged = true;

            if (CoinsChanged != null)
                CoinsChanged(this, EventArgs.Empty);
        }

        public int Cash
        {
            get { return cash; }
            set { cash = value; dataChanged = true; }
        }

        private int cash = 2;

        public void AlterCash(int cash)
        {
            this.cash += cash;
            dataChanged = true;

            if (CashChanged != null)
                CashChanged(this, EventArgs.Empty);

        }

        /// <summary>
        /// Keyed by item Name, so two items with the same name cannot both be owned.
        /// </summary>
        public Dictionary<string, ItemListDefinition> ownedItems = new Dictionary<string, ItemListDefinition>();

        /// <summary>
        /// Owned items that can be bought with ads and whose ad counter reached zero get it reset
        /// to twice their cash price, e.g. a price of 3 needs 6 ads.
        /// </summary>
        public void ResetPurchaseAds()
        {
            foreach(KeyValuePair<string, ItemListDefinition> item in ownedItems)
            {
                if (item.Value.CanUseAdsToPurchase && item.Value.NumberOfAdsToWatchToPurchase <= 0)
                    item.Value.NumberOfAdsToWatchToPurchase = item.Value.PriceInCash * 2;
            }
        }

        public bool IsItemOwned(string name)
        {
            return ownedItems.ContainsKey(name);
        }

        // This method is necessary because Unity is shitty when leaking floats
        public bool FloatIsZero(float _fValue, float _fEpsilon)
        {
            bool bRet = false;

            // Both bounds are exclusive: with epsilon 0.01, a value of exactly 0.01 is not treated
            // as zero.
            if(_fValue < _fEpsilon && _fValue > -_fEpsilon)
                bRet = true;

            return bRet;
        }

        /// <summary>
        /// Items with a WearingPercentange of zero never wear out.
        /// </summary>
        public void ConsumeItem(ItemListDefinition item)
        {
            if (item.WearingPercentange != 0)
            {
                // Wear is a fraction of full condition: 0.05 removes 5 points, so a new item lasts
                // 20 uses before it reaches zero.
                item.Condition -= item.WearingPercentange * MAX_ENERGY_LEVEL;
                item.Condition = Mathf.Clamp(item.Condition, 0, MAX_ENERGY_LEVEL);

                Debug.Log("Consume Item: " + item.Name + ": " + item.Condition);
            }
        }

        /// <summary>
        /// Returns an item to full condition and the unlocked state, so it stays owned and can be
        /// selected again.
        /// </summary>
        public void RestoreItem(ItemListDefinition item)
        {
            item.Condition = MAX_ENERGY_LEVEL;
            item.state = ItemListDefinition.ItemState.EUnlocked;
        }

        /// <summary>
        /// Wears the selected ball and shoes after use; both selections must be non-null here, as
        /// they are dereferenced directly.
        /// </summary>
        public void UseTrajectileAndShoes()
        {
            bool effectiveChanged = false;

            if (SelectedTrajectile.WearingPercentange != 0)
            {
                effectiveChanged = true;

                ConsumeItem(SelectedTrajectile);
                Game.Instance.BalloonReminder.TrajectileUsedHint(SelectedTrajectile);

                // A worn-out ball is restored to full condition and the selection falls back to
                // the default ball; the setter saves the game and raises its events.
                if (SelectedTrajectile.Condition <= 0)
                {
                    RestoreItem(SelectedTrajectile);
                    SelectedTrajectile = Game.Instance.GetCategory(Category.Type.EBalls).GetItemByName("Old Football");
                }
            }

            // Shoes follow the same wear rule as the ball, but a swap also has to redraw the
            // model.
            if (SelectedShoes.WearingPercentange != 0)
            {
                effectiveChanged = true;

                ConsumeItem(SelectedShoes);
                Game.Instance.BalloonReminder.ShoesUsedHint(SelectedShoes);

                if (SelectedShoes.Condition <= 0)
                {
                    RestoreItem(SelectedShoes);
                    SelectedShoes = Game.Instance.GetCategory(Category.Type.EShoes).GetItemByName("Sneakers (Black)");
                    // Unlike the ball, shoes are visible gear, so the default pair is applied to
                    // the player's model at once.
                    ApplyShoes(Game.Instance.PlayerGameObject, SelectedShoes.Material, SelectedShoes.TargetNode);
                }
            }

            // Raised once at most, even when both ball and shoes wore down.
            if (EffectiveSkillChanged != null && effectiveChanged)
                EffectiveSkillChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Dictionary.Add throws on a name that is already owned, so callers must check IsItemOwned
        /// first.
        /// </summary>
        public void AddOwnedItem(ItemListDefinition item)
        {
            ownedItems.Add(item.Name, item);
            dataChanged = true;
        }

        private ItemListDefinition selectedTrajectile = null;

        /// <summary>
        /// Each assignment saves the game immediately and raises both EffectiveSkillChanged and
        /// TrajectileChanged.
        /// </summary>
        public ItemListDefinition SelectedTrajectile
        {
            get { return selectedTrajectile; }
            set 
            { 
                selectedTrajectile = value; 
                dataChanged = true;
                Game.Instance.SaveGameData();
                
                if(EffectiveSkillChanged != null)
                    EffectiveSkillChanged(this, EventArgs.Empty);

                if(TrajectileChanged != null)
                    TrajectileChanged(this, EventArgs.Empty);
            }
        }

        public ItemListDefinition selectedShoes = null;

        /// <summary>
        /// Saves the game and raises EffectiveSkillChanged, because shoes add to EffectiveSkill;
        /// the model is not redrawn here.
        /// </summary>
        public ItemListDefinition SelectedShoes
        {
            get { return selectedShoes; }
            set 
            { 
                selectedShoes = value;
                dataChanged = true;
                Game.Instance.SaveGameData();

                if(EffectiveSkillChanged != null)
                    EffectiveSkillChanged(this, EventArgs.Empty);
            }
        }

        public ItemListDefinition selectedUniform = null;

        /// <summary>
        /// Saves the game but raises no event; ApplyOwnedItems uses this selection when dressing
        /// the model.
        /// </summary>
        public ItemListDefinition SelectedUniform
        {
            get { return selectedUniform; }
            set 
            { 
                selectedUniform = value;
                dataChanged = true;
                Game.Instance.SaveGameData();
            }
        }

        public ItemListDefinition selectedHat = null;

        /// <summary>
        /// Saves the game but raises no event; null means no hat, which ApplyOwnedItems handles.
        /// </summary>
        public ItemListDefinition SelectedHat
        {
            get { return selectedHat; }
            set
            {
                selectedHat = value;
                dataChanged = true;
                Game.Instance.SaveGameData();
            }
        }

        private int currentSceneIndex = 0;
            
        /// <summary>
        /// Setting both scene and day raises LevelChanged twice, once per setter.
        /// </summary>
        public int CurrentSceneIndex
        {
            get { return currentSceneIndex; }
            set 
            { 
                currentSceneIndex = value;
                dataChanged = true;

                if(LevelChanged != null)
                    LevelChanged(this, EventArgs.Empty);
            }
        }

        private int day = 0;

        /// <summary>
        /// Used by CurrentLevel and as an index into the scene's days list.
        /// </summary>
        public int Day
        {
            get { return day; }
            set 
            { 
                day = value; 
                dataChanged = true;

                if(LevelChanged != null)
                    LevelChanged(this, EventArgs.Empty);

            }
        }

        /// <summary>
        /// Set by every mutating member of this class so a save routine can tell the data changed.
        /// </summary>
        public bool dataChanged = false;

        public void ApplyGear(GameObject character)
        {
            ApplyOwnedItems(character);
        }

        /// <summary>
        /// Shows only the child of the "shoes" node named targetNode, optionally giving its parts a
        /// new material.
        /// </summary>
        public void ApplyShoes(GameObject character, string material, string targetNode)
        {
            Transform shoesTransform = character.transform.FindChild("shoes");

            // Turn on all shoes
            for (int i = 0; i < shoesTransform.childCount; i++)
            {
                GameObject shoes = shoesTransform.GetChild(i).gameObject;
                shoes.SetActive(true);
            }

            // If targetNode is not found, all shoe children are left active and no material is
            // changed.
            Transform shoe = shoesTransform.FindChild(targetNode);
            if (shoe != null)
            {
                // An empty material name keeps the shoes' current material; the loaded material is
                // assigned directly, without the copy ApplyUniform makes.
                if(material != string.Empty)
                {
                    for(int i = 0; i < shoe.transform.childCount; i++)
                    {
                        shoe.transform.GetChild(i).gameObject.GetComponent<Renderer>().material = Resources.Load<Material>(material);
                    }
                }


                // The other shoe models are hidden only after the wanted one is known to exist.
                for (int i = 0; i < shoesTransform.childCount; i++)
                {
                    if (shoesTransform.GetChild(i) != shoe)
                        shoesTransform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Loads the material from the "uniform/" resource folder and gives the "uniform" child its
        /// own instantiated copy.
        /// </summary>
        public void ApplyUniform(GameObject character, string material)
        {
            // An instantiated copy, so edits to this renderer's material do not change the shared
            // asset.
            Material mat = UnityEngine.Object.Instantiate(Resources.Load("uniform/" + material)) as Material;
            character.transform.FindChild("uniform").gameObject.GetComponent<Renderer>().material = mat;
        }

        /// <summary>
        /// Dresses the character from scratch: generic owned gear first, then the selected uniform,
        /// shoes and hat.
        /// </summary>
        public void ApplyOwnedItems(GameObject character)
        {
            foreach (KeyValuePair<string, ItemListDefinition> entry in ownedItems)
            {
                if (entry.Value.Wearable)
                {
                    // Only wearable items in the unlocked state are drawn; uniforms, hats and
                    // shoes are skipped because the selections below handle them.
                    if (entry.Value.state != ItemListDefinition.ItemState.EUnlocked)
                        continue;

                    if (entry.Value.category == Category.Type.EUniforms)
                        continue;
                    else if (entry.Value.category == Category.Type.EHats)
                        continue;
                    else if (entry.Value.category == Category.Type.EShoes)
                        continue;
                    else
                        ApplyGenericGear(character, entry.Value.Prefab, entry.Value.TargetNode);
                }
            }

            // SelectedUniform and SelectedShoes must be set by now; the constructor assigns
            // defaults for both.
            ApplyUniform(character, SelectedUniform.Material);
            ApplyShoes(character, SelectedShoes.Material, SelectedShoes.TargetNode);
            // With no hat selected, empty strings make ApplyHat remove any hat and show the hair.
            if(SelectedHat != null)
                ApplyHat(character, SelectedHat.Prefab, SelectedHat.Material);
            else
                ApplyHat(character, string.Empty, string.Empty);
        }

        /// <summary>
        /// Undoes ApplyGenericGear for the same prefab and targetNode pair; any other combination
        /// of inputs does nothing.
        /// </summary>
        public void RemoveGenericGear(GameObject character, string prefab, string targetNode)
        {
            Debug.Log("RemoveGenericGear: " + prefab);

            // targetNode is a comma-separated node list; "Head, Neck" becomes two trimmed names
            // and empty entries are dropped.
            List<string> list = targetNode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .ToList();

            // One node plus a prefab means a spawned object: it is found by the prefab's last path
            // segment, e.g. "Props/Cap" gives "Cap", and destroyed.
            if (list.Count() == 1 && !string.IsNullOrEmpty(prefab))
            {
                // Get transform
                Transform bodyPart = character.transform.FindChild(list[0]);
                
                // With no "/" in the path LastIndexOf gives -1, so the whole prefab string is used
                // as the name.
                string name = prefab.Substring(prefab.LastIndexOf("/") + 1);
                Transform itemAttach = bodyPart.FindChild(name);

                if (itemAttach != null)
                    UnityEngine.Object.Destroy(itemAttach.gameObject);
            }
            else if (list.Count() > 1 && string.IsNullOrEmpty(prefab))
            {
                // Several nodes and no prefab mean gear already built into the model, which is
                // hidden instead of destroyed.
                foreach (var item in list)
                {
                    // Get transform
                    Transform itemAttach = character.transform.FindChild(item);
                    if (itemAttach != null)
                        itemAttach.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Adds gear either by spawning a prefab under one node or by activating several built-in
        /// nodes, removing the same gear first so it is not doubled.
        /// </summary>
        public void ApplyGenericGear(GameObject character, string prefab, string targetNode)
        {
            Debug.Log("ApplyGenericGear: " + prefab + " " + targetNode);

            // Remove any existing gear
            RemoveGenericGear(character, prefab, targetNode);

            // Add gear to the character
            List<string> list = targetNode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                            .Select(p => p.Trim())
                                            .ToList();

            // The spawned object takes the prefab's last path segment as its name, which is how
            // RemoveGenericGear finds it later.
            if (list.Count() == 1 && !string.IsNullOrEmpty(prefab))
            {
                Debug.Log(prefab);

                // Load Item
                GameObject item = UnityEngine.Object.Instantiate(Resources.Load(prefab)) as GameObject;
                string name = prefab.Substring(prefab.LastIndexOf("/") + 1);
                item.name = name;

                // Store current pos, rotation & scale
                Vector3 position = item.transform.position;
                // The prefab's own transform is saved so it can be reused as an offset from the
                // target node once the object is parented.
                Quaternion rotation = item.transform.rotation;
                Vector3 scale = item.transform.localScale;

                // Attach to the target
                Transform targetTransform = character.transform.FindChild(list[0]);
                
                // Setting parent keeps the world pose, so the saved values are written back as
                // local values to place the gear relative to the node.
                item.transform.parent = targetTransform;

                // Apply position, rotation & scale
                item.transform.localPosition = position;
                item.transform.localRotation = rotation;
                item.transform.localScale = scale;

            }
            else if(list.Count() > 1 && string.IsNullOrEmpty(prefab))
            {
                // Mirrors the branch in RemoveGenericGear: each listed node is switched on rather
                // than spawned.
                foreach(var item in list)
                {
                    // Get transform
                    Transform itemAttach = character.transform.FindChild(item);
                    if (itemAttach != null)
                        itemAttach.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Replaces the object named "Hat" under the head bone; an empty prefab only removes the
        /// current hat.
        /// </summary>
        public void ApplyHat(GameObject character, string prefab, string material)
        {
            // Fixed bone path in the character rig; a model without this hierarchy leaves
            // itemAttach null.
            Transform itemAttach = character.transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head");
            Transform hat = itemAttach.transform.Find("Hat");
            if (hat != null)
                UnityEngine.Object.Destroy(hat.gameObject);

            // Any previous hat is destroyed before this check, so an empty prefab leaves the head
            // bare.
            if (prefab != string.Empty)
            {
                Debug.Log(prefab);

                // Load Item
                GameObject item = UnityEngine.Object.Instantiate(Resources.Load(prefab)) as GameObject;
                item.name = "Hat";

                // Store current pos, rotation & scale
                Vector3 position = item.transform.position;
                Quaternion rotation = item.transform.rotation;
                Vector3 scale = item.transform.localScale;

                // Same pattern as ApplyGenericGear: the prefab's transform becomes its offset from
                // the head bone.
                item.transform.parent = itemAttach;

                // Apply position, rotation & scale
                item.transform.localPosition = position;
                item.transform.localRotation = rotation;
                item.transform.localScale = scale;

                // The hat gets its own copy of the material, so other users of that asset are
                // unaffected.
                if (!string.IsNullOrEmpty(material))
                {
                    Debug.Log(material);
                    Material mat = UnityEngine.Object.Instantiate(Resources.Load(material)) as Material;
                    item.GetComponent<Renderer>().material = mat;
                }

                // Hair is shown first so a hat without HatProperties, or with hideHair off, never
                // leaves it hidden from an earlier hat.
                character.GetComponent<Character>().ShowHair();

                HatProperties hatProperties = item.GetComponent<HatProperties>();
                if(hatProperties != null)
                {
                    if (hatProperties.hideHair)
                        character.GetComponent<Character>().HideHair();
                }
            }
            else
            {
                character.GetComponent<Character>().ShowHair();
            }
        }
    }
}
