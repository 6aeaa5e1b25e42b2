using UnityEngine;

namespace Zalvitor
{
    public class QualityLevel
    {
        // The index is the same as the index in Unity's QualitySettings
        public int unityQualityLevelIndex;

        public enum Level
        {
            /// <summary>
            /// ELow is 0, EMed 1 and EHigh 2 when cast to int.
            /// </summary>
            ELow = 0, EMed, EHigh
        }
    }

}
