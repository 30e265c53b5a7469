using UnityEngine;

/// <summary>
/// Names for the identifiers of the basic items. Item identifiers are compared with these values,
/// e.g. to size the collect effect.
/// </summary>
public class ItemFactory
{
	public enum ItemType
	{
		PRIZE1 = 0, // the most common prize rarity
		COIN1 = 1,  // the smallest coin, whose identifier is its value
	}
}
