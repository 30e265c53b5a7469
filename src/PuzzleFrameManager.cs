/*
 * Keeps at most one puzzle frame prefab instance under a parent, chosen by index. Choosing a new
 * index replaces the shown frame, choosing the shown one again removes it, and -1 means none. The
 * single instance is reached through get_instance, and the shown index is stored in PlayerPrefs
 * per scene.
 */
using UnityEngine;

public class PuzzleFrameManager : MonoBehaviour
{	
	[SerializeField] private GameObject[] m_puzzle_frames;
	[SerializeField] private Transform m_puzzle_frame_parent;

	private static PuzzleFrameManager s_instance = null;

	private GameObject m_current_puzzle_frame;
	private int m_current_puzzle_frame_index = -1;
	
	public void Awake()
	{
		// The first instance to wake becomes the shared one; later ones only log an error and are
		// never returned.
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one PuzzleFrameManager in scene");
		}
	}
	
	public static PuzzleFrameManager get_instance()
	{
		return s_instance;
	}

	public void set_frame(int frame_id)
	{
		// Indexes that MathHelper.within rejects leave the current frame unchanged.
		if (MathHelper.within(frame_id, 0, m_puzzle_frames.Length))
		{
			if (m_current_puzzle_frame_index == frame_id) // Trying to set same frame, turn off
			{
				if (m_current_puzzle_frame)
				{
					Destroy(m_current_puzzle_frame);
				}
				m_current_puzzle_frame_index = -1;
			}
			else
			{
				if (m_current_puzzle_frame)
				{
					Destroy(m_current_puzzle_frame);
				}
				m_current_puzzle_frame_index = frame_id;
				m_current_puzzle_frame = (GameObject)Instantiate(m_puzzle_frames[frame_id]);
				
				// Assigning transform.parent keeps the world pose, so the prefab's local position,
				// rotation and scale are saved first and reapplied relative to the new parent.
				Vector3 temp_pos = m_current_puzzle_frame.transform.localPosition;
				Quaternion temp_rot = m_current_puzzle_frame.transform.localRotation;
				Vector3 temp_scale = m_current_puzzle_frame.transform.localScale;
				
				m_current_puzzle_frame.transform.parent = m_puzzle_frame_parent;
				m_current_puzzle_frame.transform.localPosition = temp_pos;
				m_current_puzzle_frame.transform.localRotation = temp_rot;
				m_current_puzzle_frame.transform.localScale	  = temp_scale;
			}
		}
	}
	
	public int get_current_puzzle_frame_idx()
	{
		return m_current_puzzle_frame_index;
	}


	public void save_instance_data(int scene)
	{		
		PlayerPrefs.SetInt("PuzzleFrameManager::scene_"+scene+"::current_frame", m_current_puzzle_frame_index);		
	}

	public void load_instance_data(int scene)
	{			
		// The saved frame is kept when it is already shown, as is the current one with no saved
		// value; a saved -1 (no frame) turns the shown frame off by choosing it again.
		int temp_frame_idx = PlayerPrefs.GetInt("PuzzleFrameManager::scene_"+scene+"::current_frame", m_current_puzzle_frame_index);
		if (temp_frame_idx != m_current_puzzle_frame_index)
		{
			set_frame(temp_frame_idx == -1 ? m_current_puzzle_frame_index : temp_frame_idx);
		}
	}
}
