/*
 * Configures an energy item's energy value, prefab name and kind, and maps the kind to an icon
 * path.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyObjectData : MonoBehaviour
{
	public enum EnergyObjectType
	{
		ENone,
		EEnergyBar,
		EEnergyDrink
	}
	
	private Dictionary<EnergyObjectType, string> types = new Dictionary<EnergyObjectType, string>
	{
		{EnergyObjectType.ENone, string.Empty},
		{EnergyObjectType.EEnergyBar, "energy_bar"},
		{EnergyObjectType.EEnergyDrink, "energy_drink"},
	};
	
	public int energy = 1;
	public string prefab = string.Empty;
	public EnergyObjectType type = EnergyObjectType.EEnergyBar;

	/// <summary>
	/// Example: EEnergyDrink yields "icons/energy_drink", and ENone yields "icons/" with nothing
	/// after it.
	/// </summary>
	public string GetSprite()
	{
		return "icons/" + types[type];
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
