/*
 * Moves a shot-accuracy marker on a UI canvas, wobbling it around a centre point by an amount that
 * shrinks as skill grows. StartShake sets the centre, the skill and the skill boost. On each
 * frame, Update picks a Perlin-noise offset from that centre, and the private Update overload
 * places the marker there, sizes it, picks its sprite by skill and shows the boost as a percent.
 * ForceTarget pins the marker at a point with the small sprite and unit scale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor {
    public class Shake : MonoBehaviour {
        /// <summary>
        /// Centre of the wobble, in the parent's normalised anchor space.
        /// </summary>
        private Vector2 originalPoint;
        private Vector2 targetPoint;
        
        private float skill = 1.0f;
        private float skillBoost;

        private Sprite bigIndicator;
        private Sprite smallIndicator;

        private Image image;
        private GameObject accuracyRoot;
        private Text boostText;
        
        private float Skill { get { return skill; } }

        public void Awake() {
            accuracyRoot = gameObject.transform.Find("Accuracy").gameObject;
            image = gameObject.transform.Find("Accuracy/Image").gameObject.GetComponent<Image>();
            boostText = gameObject.transform.Find("Boost").gameObject.GetComponent<Text>();
            bigIndicator = Resources.Load<Sprite>("icons/shottarget_big");
            smallIndicator = Resources.Load<Sprite>("icons/shottarget"); 
        }
        
        public void Update() {
            targetPoint = RandomizeNewPoint();
            
            Update(targetPoint);
        }
        
        /// <summary>
        /// Perlin noise is sampled along time on separate axes, mapped from 0..1 to -1..1 and
        /// scaled by (1 - skill) * 0.04. Skill 1 gives no wobble and skill 0 gives up to 0.04 each
        /// way; e.g. skill 0.5 with a noise value of 0.75 gives an x offset of 0.5 * 0.02 = 0.01.
        /// </summary>
        private Vector2 RandomizeNewPoint() {
            float skill = Skill;
            float precScale = (1.0f - skill) * 0.04f;
            float noiseScale = 1.0f;
            
            Vector2 offset = new Vector2(Mathf.Clamp(Mathf.PerlinNoise(Time.time * noiseScale, 0.0f), 0.0f, 1.0f) * 2.0f - 1.0f, Mathf.Clamp(Mathf.PerlinNoise(0.0f, Time.time * noiseScale), 0.0f, 1.0f) * 2.0f - 1.0f) * precScale;
            
            return originalPoint + offset;
        }

        /// <summary>
        /// Only x and y of point3D are used; z is ignored.
        /// </summary>
        public void StartShake(Vector3 point3D, float skill, float skillBoost) {
            this.originalPoint = new Vector2(point3D.x, point3D.y);
            this.targetPoint = RandomizeNewPoint();
            
            this.skill = skill;
            this.skillBoost = skillBoost;

            Update(targetPoint);
        }

        /// <summary>
        /// Update sets the anchors again from the noise around originalPoint on each frame, so this
        /// sprite and scale hold only until the next Update runs.
        /// </summary>
        public void ForceTarget(Vector3 point3D) {
            image.sprite = Resources.Load<Sprite>("icons/shottarget");
            
            originalPoint = new Vector2(point3D.x, point3D.y);
            
            RectTransform t = accuracyRoot.GetComponent<RectTransform>();
            t.localScale = Vector3.one;

            t = gameObject.GetComponent<RectTransform>();

            t.anchorMin = originalPoint;
            t.anchorMax = originalPoint;
        }

        /// <summary>
        /// The marker scale is 1 - 0.5 * skill, so skill 0 draws it at full size and skill 1 at
        /// half; the big sprite shows below skill 0.5. Both anchors are set to the point, pinning
        /// the marker there.
        /// </summary>
        private void Update(Vector2 point) {
            float skill = Mathf.Clamp(Skill, 0.0f, 1.0f);
            float precScale = 1.0f + Skill * -0.5f;

            if (skill < 0.5f) {
                image.sprite = bigIndicator;
            }
            else {
                image.sprite = smallIndicator;
            }

            RectTransform t = accuracyRoot.GetComponent<RectTransform>();
            t.localScale = new Vector3(precScale, precScale, 1.0f);

            t = gameObject.GetComponent<RectTransform>();

            t.anchorMin = point;
            t.anchorMax = point;

            // Adding 0.5 before truncating rounds to the nearest percent: a boost of 0.126 gives
            // 13.1, shown as +13 %.
            int displayAmount = (int)(this.skillBoost * 100.0f + 0.5f);
            this.boostText.text = "+" + displayAmount.ToString() + " %";
        }
    }
}
