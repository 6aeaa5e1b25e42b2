/*
 * Drives the top HUD bar from the player's events: coins, cash, energy, skill and stars. The
 * constructor subscribes seven Player handlers and Dispose removes the same seven, so a discarded
 * TopBar must be disposed. Coin and cash changes start a FieldAnimation that counts the label from
 * its shown value to the new total over 2.5 seconds as Update is called with elapsed time. Skill
 * and star changes write their text at once and play only a timed pulse. Skill and star labels are
 * compared with cached values and rewritten only when they differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{

    public class TopBar : IDisposable
    {
        private GameObject root;

        /// <summary>
        /// -1 never matches a real value, so the first refresh always writes the skill and star
        /// labels.
        /// </summary>
        private int cachedSkillValue = -1;
        private int cachedStarsValue = -1;
        private int cachedMaxStarsValue = -1;

        private List<FieldAnimation> animations = new List<FieldAnimation>();
             
        /// <summary>
        /// Refresh here does nothing unless root is already active.
        /// </summary>
        public TopBar(GameObject gameObject) 
        {
            root = gameObject;
            Game.Instance.Player.CoinsChanged += Player_CoinsChanged;
            Game.Instance.Player.CashChanged += Player_CashChanged;
            Game.Instance.Player.EnergyChanged += Player_EnergyChanged;

            Game.Instance.Player.EffectiveSkillChanged += Player_SkillChanged;
            Game.Instance.Player.SkillChanged += Player_SkillChanged;

            Game.Instance.Player.XPChanged += Player_XPChanged;
            Game.Instance.Player.LevelChanged += Player_LevelChanged;

            Refresh();
        }

        /// <summary>
        /// Energy below this fraction of the maximum (a quarter) turns on the Warning animator
        /// flag.
        /// </summary>
        static float WARNING_ENERGY_LIMIT = 0.25f;

        /// <summary>
        /// Each of these properties searches the hierarchy on every access. Nothing is cached, so a
        /// renamed child breaks them at runtime.
        /// </summary>
        GameObject CoinUI {
            get { return root.transform.Find("Layout/CoinStatus").gameObject; } 
        }

        GameObject StarsUI{
            get { return root.transform.Find("QuickStats/Stars").gameObject; }
        }

        Text StarsText {
            get { return StarsUI.transform.Find("Text").GetComponent<Text>(); }
        }

        GameObject EnergyUI{
            get { return root.transform.Find("QuickStats/Energy").gameObject; }
        }

        Text EnergyText {
            get { return EnergyUI.transform.Find("Text").GetComponent<Text>(); }
        }

        GameObject SkillUI{
            get { return root.transform.Find("QuickStats/Skill").gameObject; }
        }

        Text SkillText{
            get { return SkillUI.transform.Find("Text").GetComponent<Text>(); }
        }

        Text CoinText {
            get { return CoinUI.transform.Find("Text").GetComponent<Text>(); }
        }

        GameObject CashUI {
            get { return root.transform.Find("Layout/CashStatus").gameObject; }
        }

        Text CashText {
            get { return CashUI.transform.Find("Text").GetComponent<Text>(); }
        }

        void Player_LevelChanged(object sender, EventArgs e) {
            UpdateStars();
        }

        public void SetVisible(bool visible) {
            root.SetActive(visible);
            if(visible)
            {
                Refresh();
            }
            else
            {
                // Hiding stops every counter where it is, and its "CoinUp" clip stops with it.
                StopAllAnimations();
            }
        }

        /// <summary>
        /// time is added to each running animation's Elapsed, so it must be the time since the
        /// previous call.
        /// </summary>
        public void Update(float time) {
            if(root.activeSelf)
            {
                foreach(var animation in animations) {
                    if(animation.IsRunning) {
                        // Every animation lasts 2.5 seconds of accumulated time.
                        float TIME = 2.5f;

                        animation.Elapsed += time;
                        float value = Mathf.Clamp(animation.Elapsed / TIME, 0, 1);

                        // Animations without text (skill, stars) end after the same time.
                        if(!animation.UpdateText) {
                            animation.IsRunning = value < 1;
                            continue;
                        }

                        // The label must hold an integer, because Convert.ToInt32 throws
                        // FormatException otherwise.
                        int current = Convert.ToInt32(animation.Text.text);
                        // Linear interpolation with rounding. For example, a start of 100, a
                        // target of 200 and 1.25 s elapsed give value 0.5, so the label shows 150.
                        int updatedText = Mathf.RoundToInt(animation.Start + ((animation.Target - animation.Start) * value));
                        if(current != updatedText) {
                            animation.Text.text = updatedText.ToString();
                        }

                        // Since value clamps at 1, the counter reaches Target at the latest when
                        // 2.5 s have passed.
                        if(updatedText == animation.Target) {
                            animation.IsRunning = false;
                        }
                    }
                }

                // ToList takes a copy, because StopAnimation removes items from the list being
                // iterated.
                foreach(var animation in animations.Where(x=> x.IsRunning == false).ToList())
                {
                    StopAnimation(animation);
                }
            }
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// Writes every field directly, with no animation, and only while the bar is active.
        /// </summary>
        private void Refresh() {
            if(root.activeSelf) {
                UpdateEnergy();
                UpdateSkill();
                UpdateStars();
                UpdateXP();
                UpdateCoins();
                UpdateCash();
            }
        }

        /// <summary>
        /// Returns true when either count changed. For example, 3 stars out of 9 reads "3 / 9".
        /// </summary>
        private bool UpdateStars() {
            var starCount = Game.Instance.Player.CurrentStarCount;
            var maxStarCount = Game.Instance.Player.MaxStarCountFromStartToCurrentLevel;

            if(cachedStarsValue != starCount || cachedMaxStarsValue != maxStarCount) {
                cachedStarsValue = starCount;
                cachedMaxStarsValue = maxStarCount;

                StarsText.text = cachedStarsValue.ToString() + " / " + cachedMaxStarsValue.ToString();
                return true;
            }

            return false;
        }

        private bool UpdateSkill() {
            float skill = Game.Instance.Player.EffectiveSkill;
            // Adding 0.005 before truncating rounds to the nearest percent. For example, 0.4996
            // becomes 0.5046, which shows "50 %" rather than "49 %".
            skill = skill + 0.005f;
            int displayValue = (int)(skill * 100);

            if(cachedSkillValue != displayValue) {
                cachedSkillValue = displayValue;
                string text = cachedSkillValue.ToString() + " %";
                SkillText.GetComponent<Text>().text = text;
                return true;
            }

            return false;
        }

        private void UpdateEnergy() {
            // Energy is taken as a fraction of Player.MAX_ENERGY_LEVEL and gets the same
            // half-percent rounding offset as skill.
            float energy = Game.Instance.Player.Nrg / Player.MAX_ENERGY_LEVEL;
            energy = energy + 0.005f;
            string text = ((int)(energy * 100)).ToString() + " %";
            EnergyText.GetComponent<Text>().text = text;

            Transform value = EnergyUI.transform.FindChild("Icon/Mask/Value");
            // The bar is 64 units wide at full energy. For example, a fraction of 0.5 is 0.505
            // after the offset, which gives a width of about 32.3.
            value.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 64 * energy);

            // The comparison uses the offset value, so an energy fraction of exactly 0.245 gives
            // 0.25 and does not raise the warning.
            EnergyUI.GetComponent<Animator>().SetBool("Warning", energy < WARNING_ENERGY_LIMIT);
        }

        private void UpdateXP() {
        }

        private void Player_CoinsChanged(object sender, EventArgs e) {
            // The new total is the target; StartAnimation reads the start from the label as shown
            // now.
            StartAnimation(new FieldAnimation(CoinUI, CoinText, Game.Instance.Player.Coins));
        }

        private void UpdateCoins() {
            CoinText.text = (Game.Instance.Player.Coins).ToString();
        }

        private void Player_CashChanged(object sender, EventArgs e) {
            StartAnimation(new FieldAnimation(CashUI, CashText, Game.Instance.Player.Cash));
        }

        private void StartAnimation(FieldAnimation animation, bool sound = true) {
            // A newer count on the same counter takes over from one still running.
            foreach(var running in this.animations.Where(x => x.Root == animation.Root).ToList()) {
                StopAnimation(running);
            }

            // The Animation component is optional. When present, it loops its "CoinUp" clip until
            // StopAnimation stops it.
            Animation anim = animation.Root.GetComponent<Animation>();
            if(anim != null) {
                anim["CoinUp"].wrapMode = WrapMode.Loop;
                anim.Play("CoinUp");
            }

            if(animation.UpdateText) {
                // Starting from the displayed text means an interrupted counter continues from
                // where it visibly was, instead of jumping.
                animation.Start = Convert.ToInt32(animation.Text.text);
            }

            animation.Elapsed = 0;
            animation.IsRunning = true;

            // Coin and cash counters play the "Coin" sound; the skill and star pulses pass false.
            if(sound) {
                Game.Instance.SoundHandler.play("Coin", 1.0f);
            }

            this.animations.Add(animation);
        }

        private void StopAnimation(FieldAnimation animation) {
            // The Contains check makes stopping an animation twice do nothing.
            if(this.animations.Contains(animation)) {
                Animation anim = animation.Root.GetComponent<Animation>();
                if(anim != null) {
                    if(anim.IsPlaying("CoinUp")) {
                        anim.Stop("CoinUp");
                    }
                }
                animation.IsRunning = false;
                this.animations.Remove(animation);
            }
        }

        private void StopAllAnimations() {
            // Each StopAnimation call removes the first item, so the loop ends when the list is
            // empty.
            while(this.animations.Count() > 0) {
                StopAnimation(this.animations.First());
            }
        }

        private void UpdateCash() {
            CashText.text = (Game.Instance.Player.Cash).ToString();
        }        

        private void Player_EnergyChanged(object sender, EventArgs e) {
            UpdateEnergy();
        }

        /// <summary>
        /// Both skill events come here. Stars are rechecked as well, and each label pulses only if
        /// its text actually changed.
        /// </summary>
        private void Player_SkillChanged(object sender, EventArgs e) {
            if(UpdateSkill()) {
                StartAnimation(new FieldAnimation(SkillUI), false);
            }
            if(UpdateStars()) {
                StartAnimation(new FieldAnimation(StarsUI), false);
            } 
        }

        private void Player_XPChanged(object sender, EventArgs e) {
            UpdateXP();
        }

        public void Dispose()
        {
            // Stops animations first, then removes exactly the handlers the constructor added.
            this.StopAllAnimations();

            Game.Instance.Player.CoinsChanged -= Player_CoinsChanged;
            Game.Instance.Player.CashChanged -= Player_CashChanged;
            Game.Instance.Player.EnergyChanged -= Player_EnergyChanged;

            Game.Instance.Player.EffectiveSkillChanged -= Player_SkillChanged;
            Game.Instance.Player.SkillChanged -= Player_SkillChanged;

            Game.Instance.Player.XPChanged -= Player_XPChanged;
            Game.Instance.Player.LevelChanged -= Player_LevelChanged;
        }

        /// <summary>
        /// One counter or pulse on a HUD element. The single-argument form only times a pulse,
        /// while the text form counts Text up to Target.
        /// </summary>
        class FieldAnimation{
            public FieldAnimation(GameObject root){
                this.Root = root;
                this.UpdateText = false;
            }

            public FieldAnimation(GameObject root, Text text, float target){
                this.Root = root;
                this.Text = text;
                this.Target = target;
                this.UpdateText = true;
            }

            public int Start {get; set;}
            public float Elapsed {get; set;}
            public bool IsRunning {get; set;}
            public float Target {get; private set;}
            public GameObject Root {get; private set;}
            public Text Text {get; private set;}
            public bool UpdateText {get; private set;}
        }
    }
}
