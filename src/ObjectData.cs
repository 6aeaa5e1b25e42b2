/*
 * Holds the per-object settings that the placement and completion code reads, such as placement
 * flags, effect and sound resource names, and the item definition name. The Item property resolves
 * that name through Game and caches the result. Start fetches MainLogic from the "MainGameLogic"
 * object. The completion handler spawns particle effects at the object's combined render bounds
 * and hands them to Game for later destruction. The destroy handler unregisters the object from
 * Game before destroying it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectData : MonoBehaviour {
    public ObjectType type;
    public bool glow = true;
    public List<GameObject> GlowObjects = new List<GameObject>();
    public bool attachable;
    public bool pileable;
    public bool groundPlacementOnly;
    public bool walkTarget;
    public int objectCount = -1;
    public bool destructible = true;
    public bool placeable = true;
    public EnergyObjectData.EnergyObjectType energyObjectType = EnergyObjectData.EnergyObjectType.EEnergyBar;
    public bool singleTargetHit;
    public bool prizeGranted = true;
    private Zalvitor.ItemListDefinition item;
    public bool rewardCard;
    public bool rotateY = true;
    public bool rotateX = true;
    private MainLogic ml;
    public string itemCompletionAnimation = "ItemCompletedController2";
    public string completionParticleEffect = "CompletionParticle2";
    public Vector3 destroyPosition;
    public int condition = 100;
    public string itemCompletionSound = "ItemCompletionDefault";
    public string itemDefinitionName = string.Empty;
    public string rewardCardImage = string.Empty;

    /// <summary>
    /// The lookup runs on first read and the result is cached. A null result is not cached, so
    /// every read repeats the lookup until it returns an item.
    /// </summary>
    public Zalvitor.ItemListDefinition Item {
        get {
            if (item == null) {
                item = Zalvitor.Game.Instance.GetItemByName(itemDefinitionName);
            }

            return item;
        }
    }

    void Start () {
        // Start stores ml, which the coin check below reads. That check accepts a null ml and then
        // skips the coin effect.
        ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
	}

    void Update () {
    }

    private void OnTargetRunCompletionParticle() {
        Debug.Log("ObjectData.OnTargetRunCompletionParticle: " + name);

        if (gameObject == null) {
            return;
        }

        // The effects spawn at the center of the combined renderer bounds, which excludes particle
        // and rope renderers. They do not spawn at the transform origin.
        Bounds bounds = Zalvitor.PlacementHelper.GetObjectBounds(gameObject);
        if (!string.IsNullOrEmpty(completionParticleEffect)) {
            // The as cast yields null when the instantiated object is not a GameObject. In that
            // case the sound is not played and nothing is registered.
            GameObject go = Instantiate(Resources.Load(completionParticleEffect), bounds.center, Quaternion.identity) as GameObject;
            if (go != null) {
                Zalvitor.Game.Instance.SoundHandler.play(itemCompletionSound, 1.0f, false, false);
                // Game takes over removing the effect, and this component keeps no reference to
                // it.
                Zalvitor.Game.Instance.AddObjectToBeDestroyed(go);
            }
        }

        // give player coin if playing normally (not challenge mode)
        if (Item != null && Item.trainingRewardInCoins > 0 && ml != null && ml.ActiveState != Zalvitor.GameMode.GameState.EChallenge) {
            GameObject go = Instantiate(Resources.Load("CoinsParticle"), bounds.center, Quaternion.identity) as GameObject;
            if (go != null) {
                ParticleSystem ps = go.GetComponentInChildren<ParticleSystem>();
                if (ps != null) {
                    // The particle cap equals the coin reward, so a reward of 5 shows at most 5
                    // coin particles.
                    ps.maxParticles = Item.trainingRewardInCoins;
                }
                Zalvitor.Game.Instance.AddObjectToBeDestroyed(go);
            }
        }
    }

    void OnTargetDestroyObject() {
        Debug.Log("ObjectData.OnTargetDestroyObject: " + name);

        // The object is unregistered first so that Game's list of added objects never keeps a
        // destroyed object.
        Zalvitor.Game.Instance.RemoveFromAddedObjects(gameObject);
        Destroy(gameObject);
    }

    public enum ObjectType {
        ETrajectile,
        EObstacle,
        ETarget,
        ETargetGadget,
        EExerciseGadget,
        EBasicExercise,
        EPresetPrefab,
        EBallLauncherExercise
    };
}
