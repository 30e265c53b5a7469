// Stand-in for the EZ GUI / SpriteManager 2 UI kit: SpriteRoot, SpriteBase, PackedSprite (sprite animations as a name and a duration in game time).
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
}

public class SpriteBase : SpriteRoot
{
}

[System.Serializable]
public class UVAnimation
{
	public string name = "";
	public float duration; // seconds of game time; 0 plays until StopAnim
}

public class PackedSprite : SpriteBase
{
	public UVAnimation[] animations = new UVAnimation[0];

	private int m_playing = -1;
	private float m_time_left;

	// An index with no animation entry plays until StopAnim.
	public void PlayAnim(int index)
	{
		m_playing = index;
		m_time_left = (index >= 0 && index < animations.Length) ? animations[index].duration : 0f;
	}

	public void StopAnim()
	{
		m_playing = -1;
	}

	public bool IsAnimating()
	{
		return m_playing >= 0;
	}

	void Update()
	{
		if (m_playing < 0 || m_time_left <= 0f)
			return;
		m_time_left -= Time.deltaTime;
		if (m_time_left <= 0f)
			m_playing = -1;
	}
}
