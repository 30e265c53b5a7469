/*
 * Tracks puzzle pieces across one or more boards, decides which piece drops next and keeps
 * progress per scene in PlayerPrefs. init gathers each board's pieces, sorted by item identifier
 * so a piece's array position can match its identifier, and creates every per-board array, so it
 * must run before spawning, saving or loading. A drop removes the piece's index from its board's
 * spawnable list and animates it down to the floor. prize_collected marks the piece collected and
 * saves at once; when a board fills, a delayed reset re-adds every piece. load_instance_data
 * rebuilds the spawnable lists from saved bits, and focus_on_this_board decides which board root
 * and show-all button are active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PuzzleManager : MonoBehaviour 
{
	/// <summary>
	/// Seconds a completed board stays on screen before its pieces are reset and made droppable
	/// again.
	/// </summary>
	const float c_time_before_puzzle_resets = 10.0f;		
	[SerializeField]
	float m_shake_magnitude = 1.0f;
	private static PuzzleManager s_instance=null;
	private Spawner m_spawner;
	private PuzzlePiece[][] m_puzzle_pieces;
	/// <summary>
	/// Per board, the indices of pieces that may still drop; a drop removes its entry, and a board
	/// reset or allow_spawn adds entries back.
	/// </summary>
	private List<int>[] m_spawnable_puzzle_piece_indices;
	/// <summary>
	/// Per board, one bit per piece that is set once the piece is collected; indexed the same way
	/// as m_puzzle_pieces.
	/// </summary>
	private BitArray[] m_has_puzzle_pieces;
	private bool m_has_collected_first_piece;
	[SerializeField]
	private GameObject[] m_puzzle_root;
	[SerializeField]
	private Transform m_puzzle_spawn_point;
	[SerializeField]
	private Collider m_floor_collider;

	/// <summary>
	/// Drop animation settings: 5 seconds long, starting 1 unit off the centre line and circling it
	/// 5 times.
	/// </summary>
	private float m_piece_drop_duration=5.0f;
	private float m_piece_drop_start_spiral_radius=1.0f;
	private float m_piece_drop_winding_number=5.0f;

	[SerializeField]
	private GameObject[] m_show_all_puzzle_pieces_button;

	private int m_selected_puzzle_board;

    private BonusItemWithGenericReward m_tiered_reward_item;  

	/// <summary>
	/// Per board, the reward tier reached; it rises by one per new completion and is capped at the
	/// last trade-in tier.
	/// </summary>
	private int[] m_current_puzzle_rank;

    private int[] m_times_puzzle_completed = null;
    /// <summary>
    /// Completion count shown for the focused board; during the reset delay it still holds the
    /// value from before the completion.
    /// </summary>
    private int m_show_times_completed = 0;

	/// <summary>
	/// The first PuzzleManager to wake becomes the instance; a later one only logs an error, and
	/// get_instance keeps returning the first.
	/// </summary>
	public void Awake()
	{
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one PuzzleManager in scene");
			return;
		}
	}
	
	public static PuzzleManager get_instance()
	{
		return s_instance;
	}
	
	public void init(Spawner spawner, GameClawz game)
	{
		if(!spawner)
		{
			Debug.LogError("spawner is invalid");
		}
		if(!game)
		{
			Debug.LogError("game is invalid");
		}
		// Every per-board array gets one slot per root, so a board index means the same board in
		// all of them.
		if(m_puzzle_root != null && m_puzzle_root.Length > 0)
		{
			m_current_puzzle_rank = new int[m_puzzle_root.Length];
			m_times_puzzle_completed = new int[m_puzzle_root.Length];
			m_puzzle_pieces = new PuzzlePiece[m_puzzle_root.Length][];
			m_has_puzzle_pieces = new BitArray[m_puzzle_root.Length];
			m_spawnable_puzzle_piece_indices = new List<int>[m_puzzle_root.Length];
			for(int board = 0; board < m_puzzle_root.Length; ++board)
			{
				if(m_puzzle_root[board])
				{
					// Passing true gathers pieces under inactive objects too.
					m_puzzle_pieces[board] = m_puzzle_root[board].GetComponentsInChildren<PuzzlePiece>(true);
					m_has_puzzle_pieces[board] = new BitArray(m_puzzle_pieces[board].Length, false);
					m_spawnable_puzzle_piece_indices[board] = new List<int>();
					
					// Sorting by item identifier lets position i stand for identifier i, which
					// init(i) below checks and which saved bit positions and spawn indices rely
					// on.
					System.Array.Sort(m_puzzle_pieces[board], PuzzlePiece.get_index_comparer());
					
					for(int i=0; i<m_puzzle_pieces[board].Length; ++i)
					{
						m_puzzle_pieces[board][i].init(i, game);
					}				
				}
				else
				{
					Debug.LogError("m_puzzle_root[" + board + "] not setup for scene");
				}
			}


		}
		else
		{
			Debug.LogError(this + ": m_puzzle_root is null or has no gameobjects in it");
		}
		
		m_spawner = spawner;
		
		game.register_update_version_delegate(update_version);

        m_tiered_reward_item = GetComponent<BonusItemWithGenericReward>();
        if (m_tiered_reward_item)
        {
            m_tiered_reward_item.init(-1, BonusManager.get_instance());
        }
	}

	public GameObject get_show_all_puzzle_pieces_button()
	{
		return m_show_all_puzzle_pieces_button[m_selected_puzzle_board];
	}
	
	public bool has_collected_first_piece()
	{
		return m_has_collected_first_piece;
	}
	
	public void set_has_collected_first_piece( bool new_val )
	{
		m_has_collected_first_piece = true;
	}
	
	public void update()
	{
		foreach(var piece_array in m_puzzle_pieces)
		{
			foreach(var item in piece_array)
			{				
				item.update();
			}		
		}		
	}
	
	/// <summary>
	/// Removes the piece's own entry from the spawnable list, wherever it stands; a piece not in
	/// the list leaves it as it was.
	/// </summary>
	public GameObject spawn_specific_puzzle_piece(int board, int index)
	{	
		return spawn_puzzle_piece(board, index, m_spawnable_puzzle_piece_indices[board].IndexOf(index), false);
	}
	
	public GameObject spawn_random_puzzle_piece(bool uses_limit)
	{
		if(can_spawn_puzzle_piece())
		{
			// get_board_priority can pick an empty board; since can_spawn_puzzle_piece found at
			// least one entry somewhere, the fallback search below always finds a board.
			int board = get_board_priority();
			if(m_spawnable_puzzle_piece_indices[board].Count <= 0)
			{
				// The chosen board has nothing left to drop: the first board that has takes its turn.
				board = System.Array.FindIndex(m_spawnable_puzzle_piece_indices, x => x.Count > 0);
			}

			// Random.Range with ints excludes the upper bound, so with spawnable list [2, 5, 7]
			// random_index is 0, 1 or 2; picking 1 drops piece 5 and removes position 1 from the
			// list.
			int random_index = Random.Range(0, m_spawnable_puzzle_piece_indices[board].Count);
			return spawn_puzzle_piece(board, m_spawnable_puzzle_piece_indices[board][random_index], random_index, uses_limit);
		}
		return null;
	}
	
	/// <summary>
	/// indexToRemove is a position in the board's spawnable list, not a piece index; a negative
	/// value leaves the list alone.
	/// </summary>
	private GameObject spawn_puzzle_piece(int board, int index, int indexToRemove, bool uses_limit)
	{
		if( m_spawner && MathHelper.within(index, 0, m_puzzle_pieces[board].Length) )
		{
			GameObject obj = m_spawner.spawn_puzzle_piece(m_puzzle_pieces[board][index], uses_limit);
			if(obj)
			{
				// The entry is removed only after the spawner returned an object, so a failed
				// spawn keeps the piece droppable.
				if(indexToRemove >= 0)
				{
					m_spawnable_puzzle_piece_indices[board].RemoveAt(indexToRemove);
				}

				StartCoroutine(puzzle_piece_spawn_fx_coroutine(obj));				
			}
			return obj;
		}
		return null;
	}
	
	private IEnumerator puzzle_piece_spawn_fx_coroutine(GameObject piece_obj)
	{
		if(piece_obj.GetComponent<Rigidbody>() == null)
		{
			piece_obj.AddComponent<Rigidbody>();
		}
		// Kinematic keeps physics from moving the piece while the coroutine sets its position each
		// frame; it is switched back at the end so the piece lands under physics.
		piece_obj.rigidbody.isKinematic = true;
		float start_timestamp = Time.time;
		// Gap between the piece's lowest point and the floor's top; lowering the centre by it puts
		// the piece's bottom on the floor.
		float drop_distance = piece_obj.collider.bounds.min.y - m_floor_collider.bounds.max.y;
		Vector3 start_center = piece_obj.transform.position;
		Vector3 destination = start_center;
		destination.y -= drop_distance;
		
		float t_param = (Time.time-start_timestamp)/m_piece_drop_duration;
		// piece_obj turns false if the piece is destroyed mid-drop, which ends the loop without
		// touching it.
		while(piece_obj && t_param < 1.0f)
		{
			//Archimedean spiral.
			float radius = t_param - 1.0f;
			// radius = start radius × (t − 1)², so with a start radius of 1 it is 1 at t = 0, 0.25
			// at t = 0.5 and 0 at t = 1, closing onto the straight drop path.
			radius *= (m_piece_drop_start_spiral_radius * radius);
			// With winding number 5 the angle reaches 5 × 2π at t = 1, five full circles over the
			// drop.
			float theta = m_piece_drop_winding_number * (Mathf.PI * 2.0f) * t_param;
			Vector3 center = Vector3.Lerp( start_center, destination, t_param);
			piece_obj.transform.position = new Vector3(radius * Mathf.Sin(theta) + center.x, center.y, radius * Mathf.Cos(theta) + center.z);
		    yield return new WaitForEndOfFrame();
			t_param = (Time.time-start_timestamp)/m_piece_drop_duration;
		}

		// The last frame can stop short of t = 1, so the piece is snapped to the exact destination
		// before physics takes over.
		if(piece_obj)
		{
			piece_obj.transform.position = destination;
			piece_obj.rigidbody.isKinematic = false;
		}
	}
	
	/// <summary>
	/// Counts the set bits; e.g. bits 1, 0, 1 give 2.
	/// </summary>
	public int get_num_pieces_collected( int board )
	{
		int count = 0;
		foreach(var x in m_has_puzzle_pieces[board])
		{
			if((bool)x)
			{
                count++;
			}
		}
		return count;
	}
	
	public int get_total_num_pieces( int board )
	{
		return m_puzzle_pieces[board].Length;
	}

	/// <summary>
	/// true moves every piece of the focused board to its marker and shows it; false puts back and
	/// hides only the uncollected ones, using the transform SetTransformToFinal stored, so a true
	/// call is expected first.
	/// </summary>
	public void toggle_all_puzzle_pieces(bool flag)
	{
		if(flag)
		{
			foreach(var item in m_puzzle_pieces[m_selected_puzzle_board])
			{				
				item.SetTransformToFinal();

				var mesh_renderer = item.gameObject.GetComponent<MeshRenderer>();
				if (mesh_renderer)
				{
					mesh_renderer.enabled = true;
				}
			}
		}
		else
		{
			for (int i = 0; i < m_puzzle_pieces[m_selected_puzzle_board].Length; i++)
			{
				if (i < 0 || i >= m_has_puzzle_pieces[m_selected_puzzle_board].Length)
				{
					Debug.Log("Out of bounds.");
					continue;
				}
				if (m_has_puzzle_pieces[m_selected_puzzle_board][i])
				{
					continue;
				}
				m_puzzle_pieces[m_selected_puzzle_board][i].ResetPuzzlePieceTransform();

				var mesh_renderer = m_puzzle_pieces[m_selected_puzzle_board][i].gameObject.GetComponent<MeshRenderer>();
				if (mesh_renderer)
				{
					mesh_renderer.enabled = false;
				}
			}
		}
	}
	
	public void save_instance_data(int scene_number)
	{		
		// Each board's spawnable index list becomes one bit per piece before saving, e.g. list [0,
		// 3] on a four-piece board gives bits 1, 0, 0, 1.
		BitArray[] is_spawnable_arrays = new BitArray[ m_puzzle_root.Length ];
		for( int i = 0; i < m_puzzle_root.Length; i++ )
		{
			is_spawnable_arrays[ i ] = new BitArray(m_has_puzzle_pieces[ i ].Count, false);				
			foreach(var x in m_spawnable_puzzle_piece_indices[ i ])
			{
				is_spawnable_arrays[ i ][x] = true;
			}
		}
		for( int i = 0; i < m_puzzle_root.Length; i++ )
		{
			// Board 0 keys carry no number and later boards append theirs, e.g. scene 3 gives
			// has_puzzle_pieces_3-p for board 0 and has_puzzle_pieces_3-p1 for board 1.
			string board_str=string.Empty;
			if( i > 0 )
			{ 
				board_str = i.ToString();
			}
			UnityHelper.save_bitarray_with_prefix("has_puzzle_pieces_" + scene_number+"-p"+board_str, m_has_puzzle_pieces[i]);			
			UnityHelper.save_bitarray_with_prefix("is_spawnable_" + scene_number + "-p" + board_str, is_spawnable_arrays[ i ] );

			PlayerPrefs.SetInt("PuzzleManager::scene_" + scene_number + "::times_puzzle_completed"+board_str, m_times_puzzle_completed[i]);
			PlayerPrefs.SetInt("PuzzleManager::scene_" + scene_number + "::current_puzzle_rank"+board_str, m_current_puzzle_rank[i]);

			// Collected and total counts are also stored under plain scene_ keys, which this class
			// only writes.
			PlayerPrefs.SetInt("scene_" + scene_number + "::puzzle_pieces_collected"+board_str, get_num_pieces_collected(i));
			PlayerPrefs.SetInt("scene_" + scene_number + "::puzzle_piece_count"+board_str, m_puzzle_pieces[i].Length);
		}

		PlayerPrefs.SetInt("PuzzleManager::scene_" + scene_number + "::current_puzzle_board", m_selected_puzzle_board);
		// The first-piece flag key has no scene number, so all scenes share it.
		PlayerPrefs.SetInt("PuzzleManager::has_collected_puzzle_piece", m_has_collected_first_piece ? 1 : 0);
	}
	
	public void load_instance_data(int scene_number)
	{
		// Read first because the shown completion count and the show-all buttons below depend on
		// the selected board.
		m_selected_puzzle_board = PlayerPrefs.GetInt("PuzzleManager::scene_" + scene_number + "::current_puzzle_board", 0);
		BitArray[] is_spawnable_arrays = new BitArray[m_puzzle_root.Length];
		for( int i = 0; i < m_puzzle_root.Length; ++i )
		{
			string board_str=string.Empty;
			if( i > 0 )
			{ 
				board_str = i.ToString();
			}
			m_has_puzzle_pieces[ i ] = UnityHelper.load_bitarray_with_prefix("has_puzzle_pieces_" + 
				scene_number + "-p"+board_str, m_puzzle_pieces[i].Length, false);
			is_spawnable_arrays[ i ] = UnityHelper.load_bitarray_with_prefix("is_spawnable_" + scene_number + "-p"+board_str, m_puzzle_pieces[i].Length, true);
			m_current_puzzle_rank[ i ] = PlayerPrefs.GetInt("PuzzleManager::scene_" + scene_number + "::current_puzzle_rank"+board_str, 0);
			m_times_puzzle_completed[ i ] = PlayerPrefs.GetInt("PuzzleManager::scene_" + scene_number + "::times_puzzle_completed"+board_str, 0);
		}

		m_show_times_completed = m_times_puzzle_completed[ m_selected_puzzle_board ];

		// In Harvest levels, board 0 pieces that are neither collected nor spawnable are made
		// spawnable again; this only runs when both bit arrays have the same length.
		if (Application.loadedLevelName.Contains("Harvest"))
		{
			if (is_spawnable_arrays[0].Length == m_has_puzzle_pieces[0].Length)
			{
				for (int i = 0; i < is_spawnable_arrays[0].Length; ++i)
				{
					if (!m_has_puzzle_pieces[0][i] && !is_spawnable_arrays[0][i])
					{
						is_spawnable_arrays[0][i] = true;
					}
				}
			}
		}

		for( int i = 0; i < m_puzzle_root.Length; ++i )
		{
			// Indices are appended, so each list is expected to be empty as init leaves it; a
			// spawnable piece is listed if its board's rank is above -1 or the piece spawns
			// normally.
			for(int index=0; index < m_puzzle_pieces[i].Length; ++index)
			{
				if(is_spawnable_arrays[i][index])
				{
					if( m_current_puzzle_rank[ i ] > -1 || !m_puzzle_pieces[i][index].get_item_base().does_not_spawn_normally() )
					{
						m_spawnable_puzzle_piece_indices[i].Add(index);
					}
				}
				if(m_has_puzzle_pieces[i][index])
				{
					m_puzzle_pieces[i][index].set_collected(true);
				}
			}

			// A board saved as complete was counted and paid when it was saved; on load it only resets.
			if(get_num_pieces_collected(i) == get_total_num_pieces(i))
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_PUZZLE_SCREEN_COMPLETE);
				StartCoroutine(increment_puzzle_tier_after_delay(i, false));
			}
		}
		focus_on_this_board(m_selected_puzzle_board);

		m_has_collected_first_piece = PlayerPrefs.GetInt("PuzzleManager::has_collected_puzzle_piece", 0) == 0 ? false : true;

		// Every board's button follows the selected board's completion count: with none, the
		// button is deactivated and ForceDeactivate is told to keep it off.
		for( int i = 0; i < m_puzzle_root.Length; ++i )
		{
			ForceDeactivate forceDisable = m_show_all_puzzle_pieces_button[i].GetComponent<ForceDeactivate>();
			if(forceDisable)
			{  
				if(m_times_puzzle_completed[m_selected_puzzle_board] > 0)
				{
					forceDisable.stay_disabled = false;
				}
				else
				{
					m_show_all_puzzle_pieces_button[i].active = false;
					forceDisable.stay_disabled = true;
				}
			}
		}

        
	}
	
	/// <summary>
	/// Debug helper printing bits as characters, e.g. true, false, true logs 101.
	/// </summary>
	public static void output_bitarray(string category, BitArray array)
	{
		string str = string.Empty;
		foreach(bool x in array)
		{
			str += x ? '1' : '0';
		}
		Debug.Log("(" + category + ") BitArray: " + str);
	}
	
	private void update_version(float from_version, float to_version)
	{
	}	
	
	/// <summary>
	/// Puts a piece back into play, listed as droppable and marked uncollected; out-of-range
	/// identifiers are ignored.
	/// </summary>
	public void allow_spawn(int board, int identifier)
	{
		if(MathHelper.within(identifier, 0, m_puzzle_pieces[board].Length))
		{
			m_spawnable_puzzle_piece_indices[board].Add(identifier);
			m_has_puzzle_pieces[board][identifier] = false;
		}
	}

	/// <summary>
	/// The count and rank change at once, but the board only resets after 10 seconds, so the
	/// finished board stays visible that long. A board completed before a save (is_new_completion
	/// false) is neither counted nor paid again.
	/// </summary>
	IEnumerator increment_puzzle_tier_after_delay( int board, bool is_new_completion )
	{
		if( is_new_completion )
		{
			m_times_puzzle_completed[ board ]++;
		}
		
		// Example with 3 trade-in tiers: rank 0 becomes 1, then 2, and stays 2 on later
		// completions.
		if (m_tiered_reward_item && is_new_completion)
		{
			m_current_puzzle_rank[ board ] = Mathf.Min(m_current_puzzle_rank[ board ] + 1, m_tiered_reward_item.get_num_trade_in_tiers() - 1);
			m_tiered_reward_item.activate_bonus( m_current_puzzle_rank[ board ] );
		}
		
		yield return new WaitForSeconds( c_time_before_puzzle_resets );
		if(m_tiered_reward_item)
		{
			m_tiered_reward_item.display_bonus_message( m_current_puzzle_rank[ board ] );
		}
		
		m_show_times_completed = m_times_puzzle_completed[ board ];
		
		// Each piece is hidden and listed for dropping again, so the board can be collected once
		// more.
		for(int i = 0; i < m_puzzle_pieces[ board ].Length; ++i)
		{
			m_puzzle_pieces[ board ][ i ].set_collected( false );
			allow_spawn( board, i );
		}
		
		if(m_show_all_puzzle_pieces_button[ board ])
        {
            ForceDeactivate fdScript = m_show_all_puzzle_pieces_button[ board ].GetComponent<ForceDeactivate>();
            if(fdScript)
            {
                fdScript.stay_disabled = false;
                m_show_all_puzzle_pieces_button[ board ].active = true;
            }
			
		}
	}
	
	/// <summary>
	/// True when any board still has a droppable piece.
	/// </summary>
	public bool can_spawn_puzzle_piece()
	{
		int total = 0;
		foreach(var x in m_spawnable_puzzle_piece_indices)
		{
			total += x.Count;
		}
		return (total > 0);
	}
	
	public void prize_collected(int board, int identifier)
	{
		// identifier is used directly as the index into the board's pieces, which init's sort
		// makes line up.
		focus_on_this_board(board);
		show_christmas_locked_popup();

		m_puzzle_pieces[ board ][ identifier ].collect();
		m_has_puzzle_pieces[ board ][ identifier ] = true;

		// StartCoroutine runs the coroutine up to its first yield at once, so the new completion
		// count and rank are already set when the save below runs.
		if(get_num_pieces_collected(board) == get_total_num_pieces(board))
		{
			StartCoroutine(increment_puzzle_tier_after_delay(board, true));
		}

        GameBase game = GameBase.get_instance();

        if (game)
        {
            save_instance_data(game.get_scene_number());
        }
	}

	public Transform get_puzzle_spawn_point()
	{
		return m_puzzle_spawn_point;
	}

	/// <summary>
	/// Returns the shown count, not the live one, so during the reset delay it still gives the
	/// earlier number.
	/// </summary>
	public int get_times_puzzle_completed()
	{
		return m_show_times_completed;
	}
	
	public float get_shake_magnitude()
	{
		return m_shake_magnitude;
	}

	public int get_selected_puzzle_board()
	{
		return m_selected_puzzle_board;
	}

	public void toggle_selected_puzzle()
	{
        int i = m_selected_puzzle_board;

        // Wraps round: with two boards, board 1 goes to 0.
        if (m_selected_puzzle_board + 1 >= m_puzzle_root.Length)
        {
            i = 0;
        }
        else
        {
            i++;
        }

		focus_on_this_board(i);
		show_christmas_locked_popup();
	}

	/// <summary>
	/// stay_disabled is kept as the inverse of is_active; an object without ForceDeactivate logs an
	/// error but is still toggled.
	/// </summary>
	public void toggle_game_object(GameObject gameobject, bool is_active)
	{
		if (gameobject)
		{
			var forceDisable = gameobject.GetComponent<ForceDeactivate>();
			if (forceDisable)
			{
				forceDisable.stay_disabled = !is_active;
			}
			else
			{
				Debug.LogError(this + ": no force deactivate script on " + gameobject);
			}
			gameobject.SetActiveRecursively(is_active);
		}
		else
		{
			Debug.LogError(this + ": null object passed into toggle_game_object()");
		}
	}

	/// <summary>
	/// Activates only the chosen board root and shows its show-all button only once that board has
	/// been completed; an out-of-range board changes nothing.
	/// </summary>
	public void focus_on_this_board(int board)
	{
		if(MathHelper.within(board, 0, m_puzzle_root.Length))
		{
			for (int i = 0; i < m_puzzle_root.Length; ++i)
			{
				if (i == board)
				{
					toggle_game_object(m_puzzle_root[i], true);
				}
				else
				{
					toggle_game_object(m_puzzle_root[i], false);
				}
			}

			m_selected_puzzle_board = board;
			m_show_times_completed = m_times_puzzle_completed[board];
			
			if (m_show_times_completed <= 0)
			{
				toggle_game_object(m_show_all_puzzle_pieces_button[board], false);
			}
			else
			{
				toggle_game_object(m_show_all_puzzle_pieces_button[board], true);
			}
		}
		else
		{
			Debug.LogWarning(this + ": Trying to index out of range, Max = " + m_puzzle_root.Length + " , i = " + board);
		}
	}

	public void show_christmas_locked_popup()
	{		
		// Selecting any board other than 0 while board 0 has never been completed shows the
		// locked-board help tip.
		if(m_selected_puzzle_board != 0 && m_times_puzzle_completed[0] < 1)
		{
			GameUIManager ui_manager = GameUIManager.get_instance();
			if (ui_manager)
			{
				ui_manager.display_help_message(HelpTipItem.HelpItemTypes.PUZZLE_BOARD_LOCKED, 1.0f);
			}
			else
			{
				Debug.LogWarning(this + ": GameUIManager instance is null");
			}
		}
	}

	/// <summary>
	/// Outside Halloween levels the answer is board 0. In them, board 0 is chosen until it has been
	/// completed once, then board 1 until it has, then a random board; the choice flips to the
	/// other board when the chosen one has nothing to drop and the other does. The Halloween branch
	/// reads indices 0 and 1, so it needs at least two boards.
	/// </summary>
	public int get_board_priority()
	{
		int index = 0;
		if (Application.loadedLevelName.Contains("Halloween"))
		{
			if( m_times_puzzle_completed != null )
			{
				if (m_times_puzzle_completed[0] > 0 && m_times_puzzle_completed[1] <= 0)
				{
					index = 1;
				}
				else if (m_times_puzzle_completed[0] > 0 && m_times_puzzle_completed[1] > 0)
				{
					index = Random.Range(0, m_puzzle_root.Length);
				}

				if (index == 0 && m_spawnable_puzzle_piece_indices[0].Count <= 0 && m_spawnable_puzzle_piece_indices[1].Count > 0)
				{
					index = 1;
				}
				else if (index == 1 && m_spawnable_puzzle_piece_indices[0].Count > 0 && m_spawnable_puzzle_piece_indices[1].Count <= 0)
				{
					index = 0;
				}
			}
			else
			{
				Debug.LogError(this +": m_times_puzzle_completed is null");
			}
		}


		if(!MathHelper.within(index, 0, m_puzzle_root.Length))
		{
			Debug.LogWarning(this + ": Trying to index out of range, Max = " + m_puzzle_root.Length + " , i = " + index);
			return 0;
		}

		return index;
	}

	/// <summary>
	/// Harvest levels subtract one, so collection 1 maps to board 0, and a result outside the
	/// boards falls back to 0; elsewhere the number comes back unchanged.
	/// </summary>
	public int collection_offset(int board)
	{
		if (Application.loadedLevelName.Contains("Harvest"))
		{
			board--;

			if (!MathHelper.within(board, 0, m_puzzle_root.Length))
			{
				Debug.LogWarning(this + ": Trying to index out of range, Max = " + m_puzzle_root.Length + " , i = " + board);
				return 0;
			}
		}

		return board;
	}
}
