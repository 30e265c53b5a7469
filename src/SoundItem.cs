/*
 * Pairs an audio clip with the play event it answers to, both set in the inspector, so
 * SoundManager can find the clip by event.
 */
using UnityEngine;

public class SoundItem : MonoBehaviour 
{
	/// <summary>
	/// SOUND_NONE is -1 so the first real sound is 0 and SOUNDS_SIZE equals the number of playable
	/// events (31), which SoundManager uses as its table length; Unity stores these as ints, so
	/// inserting a member shifts the event of items already set.
	/// </summary>
	public enum SoundEnum 
	{
		SOUND_NONE = -1,
		SOUND_ARCADE_BACKGROUND,
		SOUND_SPACE_BACKGROUND,
		
		SOUND_MAGNET_POWER,
		SOUND_BOMB_POWER,
		SOUND_IRON_GRIP_POWER,
		SOUND_FLING_POWER,
		
		SOUND_LASER_POWER,
		SOUND_GRAVITY_POWER,
		SOUND_MULTI_CLAW_POWER,
		SOUND_SUPERNOVA_POWER,		
		
		SOUND_SPECIAL_ITEM_FALL,
		SOUND_PRIZE_FALL,
		SOUND_PUZZLE_FALL,
		SOUND_COIN_FALL,
		
		SOUND_SPECIAL_ITEM_COLLECTED,
		SOUND_PRIZE_COLLECTED,
		SOUND_PUZZLE_COLLECTED,
		SOUND_COIN_COLLECTED,		
		
		SOUND_MOVE_CRANE,		
		SOUND_CLAW_DROP,		
		
		SOUND_PURCHASE_SOUND,	
		SOUND_LEVEL_UP,	
		
		SOUND_MISSION_COMPLETE,		
		SOUND_OK,		
		SOUND_CANCEL,		
		SOUND_POWER_USED,		
	
		SOUND_TRADE_IN_COLLECTION,
		
		SOUND_OUT_OF_GRABS,
		SOUND_GRAB_REGENERATED,
		SOUND_NO_MANA,
		
		SOUND_COLLECTION_SET_COMPLETE,
		
		SOUNDS_SIZE
	}
	
	[SerializeField]
	AudioClip 		 	m_sound_file = null;
	
	[SerializeField]
	SoundEnum			m_sound_play_event = SoundEnum.SOUND_NONE;

	public SoundEnum get_play_event() { return (m_sound_play_event); }
	public AudioClip get_sound_file() { return (m_sound_file); }
}
