using UnityEngine;

/// <summary>
/// Bonus item that carries inspector-set numbers: the strong claw's drop multiplier, the tractor
/// beam's grab accuracy, or the length in seconds of phase out, black hole and bonfire.
/// </summary>
public class BonusItemWithFloatModifier : BonusItem
{
	[SerializeField] private float[] m_float_modifiers = new float[1];

	// 0 when no number is set
	public float get_first_float()
	{
		if (m_float_modifiers.Length > 0)
		{
			return m_float_modifiers[0];
		}

		return 0.0f;
	}
}
