/*
 * Loads the item catalogue from an XML text asset in Resources. Each Category element becomes a
 * Category whose definition holds its attributes. Each child node becomes an ItemListDefinition,
 * with defaults filled in for missing attributes. Category and list-type strings map to enums
 * through static dictionaries, and unmatched strings fall back to EUnknown. Items whose Level
 * names a known scene are added to that scene as they are read. Each item is then validated by
 * instantiating its prefab, and a single failure aborts the whole load with an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.Xml;

using Zalvitor;

namespace Zalvitor {
	/// <summary>
	/// One Category element: items keeps the file order, and ItemMap holds the same items keyed by
	/// name.
	/// </summary>
	public class Category {
		public enum Type {
			EUnknown,
			EFree,				// doesnt wear anything
			ESpecial,			// boosters etc
			EUniforms,
			EHats,
			EShoes,
			EBalls,
			EGeneric,           // activities for the cleaner, etc
			EHairs,
			EEnergy,
			EExercises,
			EGadgetExercises,
			EBallExercises,
			ERunningExercises,
			EDrills,
			EWalls,
			EPresets,
			EInventory,
		}

		/// <summary>
		/// Maps the ListType attribute text to a list enum; unmatched text yields the zero value,
		/// EUnknown.
		/// </summary>
		static Dictionary<String, ListType> listTypes = new Dictionary<string, ListType> {
			{ "None", ListType.EUnknown },
			{ "Training", ListType.ETraining },
			{ "Inventory", ListType.EInventory }
		};

		/// <summary>
		/// Both "Exercise" and "BasicExercise" map to EExercises, so items of either spelling share
		/// one category.
		/// </summary>
		static Dictionary<String, Type> types = new Dictionary<string, Type> { 
			{ String.Empty, Type.EUnknown },
			{ "None", Type.EUnknown },
			{ "Gear - Hair", Type.EHairs },
			{ "Item - Free", Type.EFree },
			{ "Gear - Uniform", Type.EUniforms },
			{ "Gear - Hat", Type.EHats },
			{ "Gear - Shoe", Type.EShoes },
			{ "Gear - Ball", Type.EBalls },
			{ "Item - Special", Type.ESpecial },
			{ "Gear - Generic", Type.EGeneric },
			{ "Gear - Energy", Type.EEnergy },
			{ "Exercise", Type.EExercises },			// this is used for the exercises menu
            { "BasicExercise", Type.EExercises },
			{ "GadgetExercise", Type.EGadgetExercises },
			{ "BallExercise", Type.EBallExercises },
			{ "RunningExercise", Type.ERunningExercises },
			{ "Drill", Type.EDrills },
			{ "Inventory", Type.EInventory },
		};

        public enum ListType
        {
            EUnknown,
            ETraining,
            EInventory,
        }

		/// <summary>
		/// Holds the category element's own attributes; its category field is what the
		/// parameterless GetType returns.
		/// </summary>
		public ItemListDefinition definition = new ItemListDefinition();
		public List<ItemListDefinition> items = new List<ItemListDefinition>();
		public Dictionary<String, ItemListDefinition> ItemMap = new Dictionary<string, ItemListDefinition>();
		public GameObject button;

		/// <summary>
		/// Linear scan in file order that returns the first match, or null when no item has that
		/// name.
		/// </summary>
		public ItemListDefinition GetItemByName(String name) {
			foreach (var i in items) {
				if (i.Name == name) {
					return i;
				}
			}
			return null;
		}

		/// <summary>
		/// Hides object.GetType, so on a Category-typed reference this yields the category enum
		/// rather than a System.Type.
		/// </summary>
		public Type GetType() {
			return definition.category;
		}

		public ListType GetListType()
		{
			return definition.ListType;
		}

		/// <summary>
		/// TryGetValue leaves the out value at its default on a miss, which is EUnknown; a null
		/// argument throws from the dictionary.
		/// </summary>
		public static ListType GetListType(String listType)
		{
			ListType x;
			listTypes.TryGetValue(listType, out x);
			return x;
		}

		/// <summary>
		/// Same fallback as GetListType: unmatched text gives Type.EUnknown, which Validate later
		/// rejects for items.
		/// </summary>
		public static Type GetType(String type) {
			Type x;
			types.TryGetValue(type, out x);
			return x;
		}
	}


	public static class Items {
		/// <summary>
		/// Loads the XML file and loads the moves exercisees and items
		/// </summary>
		/// <param name="filename">Filename.</param>
		public static IEnumerable<Category> LoadItems(String filename) {

			// The cast throws if the resource is not a TextAsset, and a missing resource makes
			// asset.text throw.
			var asset = (TextAsset)Resources.Load(filename);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(asset.text);

			List<Category> categories = new List<Category>();

			// read the file into a Dictionary of objects
			var itemMap = new Dictionary<String, Scene>();

			// GetElementsByTagName matches Category elements at any depth, not only directly under
			// the root.
			var catNodes = doc.GetElementsByTagName("Category");
			foreach (XmlNode node in catNodes) {

				Category category = new Category();
				category.definition.Name = Util.ReadAttribute(node, "Name");
				category.definition.Text = Util.ReadAttribute(node, "Text");
				category.definition.Image = Util.ReadAttribute(node, "Image");
				category.definition.ClassName = Util.ReadAttribute(node, "ClassName");
				category.definition.category = Category.GetType(Util.ReadAttribute(node, "Type"));
				category.definition.ListType = Category.GetListType(Util.ReadAttribute(node, "ListType"));

				// Each child node of a Category is read as one item.
				foreach (XmlNode n in node.ChildNodes) {

					// ObjectCount may be : 
					// -1 = unlimited
					// n  = limited to n
					// When null or none, default to -1. 
					String objectCount = Util.ReadAttribute(n, "ObjectCount", "-1");
					// Kept as strings until the float conversion below, where "None" is treated as
					// zero.
					String energyIncrease = Util.ReadAttribute(n, "EnergyIncrease", "0.0");
					String energyDecrease = Util.ReadAttribute(n, "EnergyDecrease", "0.0");

					ItemListDefinition data = new ItemListDefinition();
					data.ObjectCount = objectCount;
					data.Prefab = Util.ReadAttribute(n, "Prefab");
					data.Type = Util.ReadAttribute(n, "Type");
					data.ClassName = Util.ReadAttribute(n, "ClassName");
					data.Description = Util.ReadAttribute(n, "Description");
					data.Name = Util.ReadAttribute(n, "Name");
					data.Text = Util.ReadAttribute(n, "Text");
					data.Image = Util.ReadAttribute(n, "Image");
					data.Material = Util.ReadAttribute(n, "Material");
					data.TargetNode = Util.ReadAttribute(n, "TargetNode");
					// Case-insensitive: "y" or "Y" gives true, and any other text or a missing
					// attribute gives false.
					data.Removable = Util.ReadAttribute(n, "Removable", "N").ToUpper() == "Y";
					data.Wearable = Util.ReadAttribute(n, "Wearable", "N").ToUpper() == "Y";
					data.Level = Util.ReadAttribute(n, "Level");
					data.powerGain = Util.ReadAttribute(n, "PowerGain", 0f);
					data.accuracyGain = Util.ReadAttribute(n, "AccuracyGain", 0f);
					// Only the text "true" in any case gives true; "Yes" or "1" give false.
					data.Cloneable = ( Util.ReadAttribute(n, "Cloneable", "False").ToUpper() == "TRUE");
					data.Hidden = ( Util.ReadAttribute(n, "Hidden", "False").ToUpper() == "TRUE");
					data.UseSound = Util.ReadAttribute(n, "UseSound", "BarrelHit");	// Default name specified
					data.skillUpgrade = Util.ReadAttribute(n, "SkillUpgrade", 0f);		// Will be paramaterised by dev for gear items and will be cost of usage for ball and drill item types
					data.powerUpgrade = Util.ReadAttribute(n, "PowerUpgrade", 0f);

					Scene scene;
					// Items whose Level is not in the scene map are still loaded but are attached
					// to no scene.
					if (Game.Instance.SceneMap.TryGetValue(data.Level, out scene))
					{
						scene.AddItem(data);
					}
					
					data.WearingPercentange = Util.ReadAttribute(n, "WearingPercentage", 0f);
					data.PriceInCoins = Util.ReadAttribute(n, "PriceInCoins", 0);
					data.PriceInCash = Util.ReadAttribute(n, "PriceInCash", 0);
					data.UnlockPriceInCash = Util.ReadAttribute(n, "UnlockPriceInCash", 0);
					data.HasCardReward = ( Util.ReadAttribute(n, "RewardCard", "False").ToUpper() == "TRUE");

					// The item's category comes from its parent Category element, not from its own
					// Type attribute, which stays as plain text.
					data.category = category.GetType(); // type
					// Invariant culture makes "1.5" parse with a dot on every device locale;
					// non-numeric text other than "None" throws a FormatException.
					data.EnergyIncrease = (float)Convert.ToDouble(energyIncrease != "None" ? energyIncrease : "0.0", CultureInfo.InvariantCulture);
					data.EnergyDecrease = (float)Convert.ToDouble(energyDecrease != "None" ? energyDecrease : "0.0", CultureInfo.InvariantCulture);

					// State defaults to LOCKED; an unrecognised value leaves data.state as
					// constructed.
					String state = Util.ReadAttribute(n, "State", "LOCKED").ToUpper();
					if (state == "LOCKED") {
						data.state = ItemListDefinition.ItemState.ELocked;
					} else if (state == "UNLOCKED") {
						data.state = ItemListDefinition.ItemState.EUnlocked;
					} else if (state == "INUSE") {
						data.state = ItemListDefinition.ItemState.EInUse;
					} else if (state == "AVAILABLE") {
						data.state = ItemListDefinition.ItemState.EAvailable;
					}

					data.SortOrder = Util.ReadAttribute(n, "SortOrder", 0);
					data.trainingRewardInCoins = Util.ReadAttribute(n, "TrainingRewardInCoins", 0);

					data.Purchasable = (Util.ReadAttribute(n, "Purchasable", "False").ToUpper() == "TRUE");

					data.CanUseAdsToPurchase = (Util.ReadAttribute(n, "CanUseAdsToPurchase", "False").ToUpper() == "TRUE");
					if (data.CanUseAdsToPurchase)
					{
						// Two ads per unit of cash price: a PriceInCash of 3 needs 6 ads. The
						// count is set only when ads are allowed.
						data.NumberOfAdsToWatchToPurchase = data.PriceInCash *2;
					}
					// Dictionary.Add throws on a duplicate item name within one category, which
					// aborts the load.
					category.ItemMap.Add(data.Name, data);
					category.items.Add(data);

					// Validation happens after the item is already added to its category and
					// scene, but the thrown exception discards the whole categories list.
					if (!Validate(data))
					{
						throw new Exception();
					}
				}
				categories.Add(category);
			}
			return categories;
		}

		/// <summary>
		/// Fails when the category is unknown. When the prefab loads, it also fails on a missing
		/// equipment resource, a mismatched ObjectData name, or a missing ObjectData in categories
		/// that require it. A prefab path that finds nothing passes.
		/// </summary>
		private static bool Validate(ItemListDefinition itemDef) {
			bool ok = true;

			if (itemDef.category == Category.Type.EUnknown)
			{
				ok = false;
			}

			// Only prefab paths of at least two characters are loaded and inspected.
			if ((itemDef.Prefab != null) && (itemDef.Prefab != string.Empty) && (itemDef.Prefab.Length > 1))
			{
				UnityEngine.Object obj = Resources.Load(itemDef.Prefab);
				if (obj != null)
				{
					var itemInstance = MonoBehaviour.Instantiate(obj) as GameObject;
					if (itemInstance != null)
					{
						ExerciseData exerciseData = itemInstance.GetComponent<ExerciseData>();
						// An exercise prefab's equipment path must resolve in Resources, or the
						// item fails.
						if ((exerciseData != null) && (! string.IsNullOrEmpty(exerciseData.equipment)))
						{
							UnityEngine.Object equipment = Resources.Load(exerciseData.equipment);
							if (equipment == null)
							{
								ok = false;
							}
						}

						ObjectData objData = itemInstance.GetComponent<ObjectData>();
						if (objData != null)
						{
							// The ObjectData name on the prefab root must equal the item's Name
							// exactly, case included.
							if (objData.itemDefinitionName != itemDef.Name)
							{
								Debug.Log("Item def name not in sync in ObjectData: " + itemDef.Name + " vs " + objData.itemDefinitionName );
								ok = false;
							}
						}
						else if ((itemDef.category != Category.Type.EHats) && (itemDef.category != Category.Type.EShoes) && (itemDef.category != Category.Type.EUniforms) && (itemDef.category != Category.Type.EEnergy) && (itemDef.category != Category.Type.EDrills) && (itemDef.category != Category.Type.EGeneric) && (itemDef.category != Category.Type.EExercises))
						{
							Debug.Log("ObjectData not in root: " + itemDef.Name);
							ok = false;
						}

						// Deactivated first because Destroy takes effect only at the end of the
						// frame, so the temporary copy stops acting in the scene at once.
						itemInstance.SetActive(false);
					}
					MonoBehaviour.Destroy(itemInstance);
				}
			}
			return ok;
		}
	}
}
