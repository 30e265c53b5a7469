// Stand-in for the EZ GUI / SpriteManager 2 UI kit: UIProgressBar (holds its fill value, 0..1).
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	private float m_value;

	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}
