/*
 * Gathers static helpers used across the game. They cover build flags, an analytics wrapper,
 * elastic and cubic easing curves, XML attribute reading and writing, hierarchy component lookups,
 * glow settings for shaderGlow, and button enable or disable styling. XML numbers are written and
 * read in the invariant culture so saved files parse the same on every locale. The easing
 * functions map a progress value, normally from 0 to 1, to an eased value.
 */
using System;
using System.Globalization;
using UnityEngine;
using GameAnalyticsSDK;
using System.Xml;

namespace Zalvitor
{
    public static class Util
    {
        /// <summary>
        /// Set to false and readonly. Tasks.AddTask uses ALLOW_SKIP_TASK_EXECUTION to choose what a
        /// click on a task indicator does.
        /// </summary>
        public static readonly bool ALLOW_SKIP_TASK_EXECUTION = false;
        public static readonly bool ALLOW_SKIP_CALENDAR_DAYS = false;

        public static readonly bool ALLOW_SKIP_ANALYTICS = false;

        /// <summary>
        /// Sends a GameAnalytics design event unless ALLOW_SKIP_ANALYTICS is set.
        /// </summary>
        public static void NewAnalyticsEvent(string eventId) {
            if (!ALLOW_SKIP_ANALYTICS)
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventId);
        }


        /// <summary>
        /// Uses the usual easing parameters: time t, start b, change c, duration d, amplitude a and
        /// period p. It returns b at t = 0 and b + c once t/d reaches 1. An amplitude below |c| is
        /// replaced by c, which gives phase s = p/4.
        /// </summary>
        static float easeInElastic_helper(float t, float b, float c, float d, float a, float p) {
            if(t == 0) return b;
            float ts = t / d;
            if(ts == 1) return b + c;

            float s;
            if(a < Mathf.Abs(c)) {
                a = c;
                s = p / 4;
            } else {
                s = p / (2 * Mathf.PI) * Mathf.Asin(c / a);
            }

            ts -= 1;
            return -(a * Mathf.Pow(2, 10 * ts) * Mathf.Sin((ts * d - s) * (2 * Mathf.PI) / p)) + b;
        }

        /// <summary>
        /// Takes t already scaled to the 0 to 1 range: it returns 0 at t = 0 and c at t = 1, and
        /// overshoots and settles in between.
        /// </summary>
        static float easeOutElastic_helper(float t, float b, float c, float d, float a, float p) {
            if(t == 0) return 0;
            if(t == 1f) return c;
            float s;
            if(a < c) {
                a = c;
                s = p / 4;
            } else {
                s = p / (2 * Mathf.PI) * Mathf.Asin(c / a);
            }

            return (a * Mathf.Pow(2, -10 * t) * Mathf.Sin((t - s) * (2 * Mathf.PI) / p) + c);
        }

        /// <summary>
        /// The first half runs the ease-out curve from 0 to 0.5 and the second half the ease-in
        /// curve from 0.5 to 1. At t = 0.5 the ease-in helper gets t = 0 and returns 0.5, and at t
        /// = 1 it returns 1.
        /// </summary>
        public static float easeOutInElastic(float t, float a = 10.0f, float p = 1.0f) {
            if(t < 0.5f) return easeOutElastic_helper(t * 2, 0, 0.5f, 1f, a, p);
            return easeInElastic_helper(2 * t - 1, 0.5f, 0.5f, 1f, a, p);
        }

        /// <summary>
        /// Gives exactly 0 at t = 0 and 1 at t = 1. The doubled t eases in below 1 and out above
        /// it, each scaled by half.
        /// </summary>
        public static float easeInOutElastic(float t, float a = 10.0f, float p = 1.0f) {
            if(t == 0) return 0;
            t = t * 2;
            if (t == 2f) return 1f;
            float s;
            if(a < 1) {
                a = 1;
                s = p / 4;
            } else {
                s = p / (2 * Mathf.PI) * Mathf.Asin(1 / a);
            }
            
            if(t < 1) return -.5f * (a * Mathf.Pow(2, 10 * (t - 1)) * Mathf.Sin((t - 1 - s) * (2 * Mathf.PI) / p));
            return a * Mathf.Pow(2, -10 * (t - 1)) * Mathf.Sin((t - 1 - s) * (2 * Mathf.PI) / p) * 0.5f + 1f;
        }

        /// <summary>
        /// Cubic curve, symmetric about t = 0.5. For example, 0.25 gives 4 × 0.015625 = 0.0625, and
        /// 0.75 gives (−0.25)(−0.5)(−0.5) + 1 = 0.9375.
        /// </summary>
        public static float easeInOutCubic(float t) {
            return t < 0.5f ? 4f * t * t * t
                : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
        }

        public static string ReadAttribute(XmlNode child, string name)
        {
            // A missing attribute reads as the empty string.
            return ReadAttribute(child, name, string.Empty);
        }

        public static string ReadAttribute(XmlNode child, string name, string defaultValue)
        {
            string value = defaultValue;
            // The XmlAttributeCollection name indexer returns null when the attribute is absent,
            // so the default is kept in that case.
            if(child.Attributes[name] != null)
            {
                value = child.Attributes[name].InnerText;
            }
            return value; 
        }

        /// <summary>
        /// For example, with a default of 3, a missing "count" attribute gives 3 and a value of
        /// "12" gives 12.
        /// </summary>
        public static T ReadAttribute<T>(XmlNode child, string name, T defaultValue)
        {
            // The default round-trips through ToString. Numbers are read in the invariant culture,
            // as WriteAttribute writes them, and text that cannot be parsed throws FormatException.
            string valueString = ReadAttribute(child, name, Convert.ToString(defaultValue, CultureInfo.InvariantCulture));
            object value = Convert.ChangeType(valueString, typeof(T), CultureInfo.InvariantCulture);
            return (T)value; 
        }

        public static void WriteAttribute(XmlDocument doc, XmlNode node, string attribute, string value) {
            XmlAttribute atr = doc.CreateAttribute(attribute);
            atr.InnerText = value;
            // XmlAttributeCollection.Append replaces any attribute of the same name, so writing
            // twice keeps the last value.
            node.Attributes.Append(atr);
        }

        public static void WriteAttribute<T>(XmlDocument doc, XmlNode node, string attribute, T value) {
            // The invariant culture writes 1.5 as "1.5" on every locale, which is what
            // ReadAttribute<T> expects.
            WriteAttribute(doc, node, attribute, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public static T GetActiveAndEnabledComponentInChildren<T>(GameObject obj) where T:MonoBehaviour
        {
            // Only the first component found is checked. If that one is inactive or disabled, the
            // method returns null rather than searching for another.
            T component = obj.GetComponentInChildren<T>();

            if(component != null && component.isActiveAndEnabled)
            {
                return component;
            }
            return null;
        }

        /// <summary>
        /// Starts at obj itself and climbs the parent chain. It returns the nearest matching
        /// component, or null once it passes the root.
        /// </summary>
        public static T GetComponentInThisOrAncestor<T>(GameObject obj) where T:MonoBehaviour
        {
            while(obj != null)
            {
                T component = obj.GetComponent<T>();
                if(component != null)
                {
                    return component;
                }

                if( obj.transform.parent != null)
                {
                    obj = obj.transform.parent.gameObject;
                }
                else
                {
                    obj = null;
                }
            }

            return null;
        }

        // find the object data. This script may not be on the clicked-on object, but
        // could be on the parent.
        public static ObjectData GetObjectData(GameObject obj) {
            return GetComponentInThisOrAncestor<ObjectData>(obj);
        }

        public static void TurnGlowOff(shaderGlow glow) {
            // Intensity and opacity are zeroed before lightOff is called.
            glow.glowIntensity = 0;
            glow.glowOpacity = 0;
            glow.lightOff();
        }

        public static void SetupGlow(shaderGlow glow) {
            // Sets a flashing, pale-yellow glow with no label text shown on mouse enter. It does
            // not switch the glow on; TurnGlowOn does that.
            glow.flashing = true;
            glow.useNormal = true;
            glow.flashSpeed = 0.5f;
            glow.glowColor = new Color(1f, 1f, 0.3f);
            glow.scaleGlow = true;
            glow.noOcclusion = false;
            glow.labelMode = shaderGlow.labelModes.onMouseEnter;
            glow.labelToDisplay = "";
        }

        public static void TurnGlowOn(shaderGlow glow) {
            // Sets the glow to full intensity with opacity 1.9 and switches it to the always-on
            // mode before lighting it.
            glow.glowIntensity = 1f;
            glow.glowOpacity = 1.9f;
            glow.glowMode = shaderGlow.allowedModes.alwaysOn;
            glow.lightOn();
        }
        

        /// <summary>
        /// Sets a UI Element to appear enabled or not, including graying it out, and toggling a flare child object if it exists.
        /// Used for disabling the red button and making it semi-transparent.
        /// </summary>
        /// <param name="buttonRoot">Button root.</param>
        /// <param name="enabled">If set to <c>true</c> enabled.</param>
        public static void SetButtonEnabled(GameObject buttonRoot, bool enabled) {
            // A disabled button is drawn at a quarter opacity.
            float alpha = enabled ? 1f : 0.25f;
            
            // Each piece is optional, and only the ones present on the root are changed. A
            // non-interactable CanvasGroup also blocks the selectables under it.
            CanvasGroup canvasGroup = buttonRoot.GetComponent<CanvasGroup>();
            if (canvasGroup != null) {
                canvasGroup.alpha = alpha;
                canvasGroup.interactable = enabled;
            }
                        
            UnityEngine.UI.Button button = buttonRoot.GetComponent<UnityEngine.UI.Button>();
            if (button != null) {				
                button.interactable = enabled;
            }
            
            Transform flare = buttonRoot.transform.FindChild("Flare");
                
            if (flare != null) {
                flare.gameObject.SetActive(enabled);
            }
		}
    }

}
