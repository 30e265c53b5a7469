/*
 * Plays one-shot effects, one looping effect and music from three audio sources, looking sounds up
 * by event in a table that init fills from SoundItem children and that must exist before
 * play_sound or stop_sound run. The sound flag blocks both play and stop calls, while the music
 * flag only starts or stops the music source. Both flags are packed as a bit mask (sound 1, music
 * 4) into PlayerPrefs by save_instance_date and load_instance_date, and into m_sound_status by
 * pause_sounds and unpause_sounds.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour 
{
	[SerializeField]
	AudioSource 	m_audio_source = null;
	
	[SerializeField]
	AudioSource 	m_looping_audio_source = null;
	
	[SerializeField]
	AudioSource 	m_music_source = null;
	
	SoundItem[] 	m_sound_array = null;

	static SoundManager s_instance = null;
		
	bool 			m_sound_enabled = true;
	bool 			m_music_enabled = true;

	/// <summary>
	/// Bit mask kept by pause_sounds for unpause_sounds; the default 5 means sound and music both
	/// on.
	/// </summary>
	int m_sound_status = 5;
	
	public void Awake()
	{
		// The first instance to wake becomes the shared one; later ones only log an error and are
		// never registered.
		if( !s_instance )
			s_instance = this;
		else
			Debug.LogError("More than one SoundManager in scene");
	}
	
	public static SoundManager get_instance()
	{
		return s_instance;
	}

	public void init()
	{
		m_sound_array = new SoundItem[(int)SoundItem.SoundEnum.SOUNDS_SIZE];

		SoundItem[] sound_array = gameObject.GetComponentsInChildren<SoundItem>();
		foreach( SoundItem item in sound_array )
		{
			// Items with SOUND_NONE or SOUNDS_SIZE are skipped; when two items share an event, the
			// one later in the child order wins.
			if( item.get_play_event() != SoundItem.SoundEnum.SOUND_NONE && item.get_play_event() != SoundItem.SoundEnum.SOUNDS_SIZE )
			{
				m_sound_array[(int)item.get_play_event()] = item;
			}
		}
	}

	
	public void play_sound( SoundItem.SoundEnum play_event, bool looping )
	{
		if( !m_sound_enabled )
			return;		
		
		if( m_sound_array.Length == 0 || play_event == SoundItem.SoundEnum.SOUND_NONE )
			return;
		
		if( play_event == SoundItem.SoundEnum.SOUNDS_SIZE )
			return;
		
		SoundItem sound_item = m_sound_array[(int)play_event];
		
		// Only one looping sound plays at a time: a new looping request stops the current clip and
		// replaces it.
		if( !looping )
		{
			if( m_audio_source && sound_item && sound_item.get_sound_file() )
			{	
				m_audio_source.PlayOneShot( sound_item.get_sound_file() );
			}
		}
		else
		{
			if( m_looping_audio_source && sound_item && sound_item.get_sound_file())
			{
				if( m_looping_audio_source.isPlaying )
					m_looping_audio_source.Stop();
				
				m_looping_audio_source.clip = sound_item.get_sound_file();				
				m_looping_audio_source.Play();
			}
		}
	}
	
	public void stop_sound( SoundItem.SoundEnum play_event )
	{		
		if( !m_sound_enabled )
			return;		
		
		if( m_sound_array.Length == 0 )
			return;

		SoundItem sound_item = m_sound_array[(int)play_event];
		
		// Stops the looping source only while it plays this event's clip, so stopping an event
		// whose clip was already replaced leaves the newer clip running.
		if( m_looping_audio_source && sound_item && m_looping_audio_source.clip == sound_item.get_sound_file() && m_looping_audio_source.isPlaying )
			m_looping_audio_source.Stop();
	}
	
	public void toggle_sound()
	{
		m_sound_enabled = !m_sound_enabled;
		
		if(!m_sound_enabled && m_looping_audio_source)
		{
			m_looping_audio_source.Stop();
		}
	}
	
	public bool is_sound_on()
	{
		return( m_sound_enabled );
	}
	
	public void toggle_music()
	{
		m_music_enabled = !m_music_enabled;
		
		if( m_music_source)
		{
			if( m_music_enabled == true )
				m_music_source.Play();
			else
				m_music_source.Stop();
		}
	}
	
	public bool is_music_on()
	{
		return( m_music_enabled );
	}

	public void save_instance_date()
	{
		// Example: music on and sound off gives 4 + 0 = 4.
		int sound_manager_instance_data = (m_music_enabled?4:0) + (m_sound_enabled?1:0);
		PlayerPrefs.SetInt( "SoundManager::sound_and_music_enabled", sound_manager_instance_data );
	}
	
	public void load_instance_date()
	{
		int sound_manager_instance_data = PlayerPrefs.GetInt("SoundManager::sound_and_music_enabled", 5 );
		m_sound_enabled = ((sound_manager_instance_data&1) == 0)?false:true;
		m_music_enabled = ((sound_manager_instance_data&4) == 0)?false:true;

		if(m_music_enabled && m_music_source)
			m_music_source.Play();
	}

	void save_status()
	{
		m_sound_status = (m_music_enabled?4:0) + (m_sound_enabled?1:0);
	}

	void load_status()
	{
		m_sound_enabled = ((m_sound_status&1) == 0)?false:true;
		m_music_enabled = ((m_sound_status&4) == 0)?false:true;
	}

	public void pause_sounds()
	{
		save_status();		
		m_sound_enabled = false;
		m_music_enabled = false;
	}

	public void unpause_sounds()
	{
		load_status();
	}
}
