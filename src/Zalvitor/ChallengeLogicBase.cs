/*
 * Holds the designer-set groups of challenge objects, which ChallengeLogic walks in array order.
 */
using UnityEngine;

namespace Zalvitor
{
    public class ChallengeLogicBase : MonoBehaviour
    {
        [System.Serializable]
        public class GameObjectArray 
        {
            public GameObject[] gameObjects;
        }

        public GameObjectArray[] gameObjectArrays;

        public virtual void Start()
        {

        }

        public virtual void Update()
        {

        }
    }
}
