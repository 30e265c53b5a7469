/*
 * Drives one puzzle piece through uncollected, collecting and collected states. init, called by
 * PuzzleManager with the piece's sorted position, leaves a marker object at the piece's authored
 * place, adds a mirrored backside copy, then parks the piece hidden at the spawn point. collect
 * starts a 5-second flight back to the marker, advanced by update each frame, which ends through
 * set_collected and then shows either the first-collection screen or a progress message.
 * SetTransformToFinal and ResetPuzzlePieceTransform move the piece to the marker and back for the
 * show-all view.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzlePiece : MonoBehaviour
{
	public class IndexComparer : IComparer<PuzzlePiece>
	{
		/// <summary>
		/// Orders by item identifier, smallest first; the difference is negative, zero or positive
		/// as the comparer contract needs.
		/// </summary>
		public int Compare(PuzzlePiece a, PuzzlePiece b)
		{
			return a.m_item_base.get_item_identifier() - b.m_item_base.get_item_identifier();
		}
	}

	public void SetTransformToFinal()
	{
		// Finds the marker init created, by name across the scene; without it the piece stays
		// where it is.
		GameObject obj = GameObject.Find(this.gameObject.name + "-Marker");
		if (!obj)
		{
			Debug.Log("Could not find object: " + this.gameObject.name + "-Marker");
			return;
		}

		// The current local transform is stored for ResetPuzzlePieceTransform; copying local
		// values works because the marker shares the piece's parent.
		initialPosition = this.gameObject.transform.localPosition;
		initialScale    = this.gameObject.transform.localScale;
		initialRotation = this.gameObject.transform.localRotation;

		this.gameObject.transform.localPosition = obj.transform.localPosition;
		this.gameObject.transform.localScale = obj.transform.localScale;
		this.gameObject.transform.localRotation = obj.transform.localRotation;
	}

	/// <summary>
	/// Uses the values stored by the last SetTransformToFinal call.
	/// </summary>
	public void ResetPuzzlePieceTransform()
	{
		this.gameObject.transform.localPosition = initialPosition;
		this.gameObject.transform.localRotation = initialRotation;
		this.gameObject.transform.localScale = initialScale;
	}

	public void init(int index, GameClawz game)
	{
		// The marker keeps the piece's authored place under the same parent, since the piece
		// itself is moved to the spawn point below.
		GameObject obj = new GameObject(this.gameObject.name + "-Marker");
		m_transform_copy = obj.transform;
		
		m_transform_copy.parent = this.transform.parent;
		m_transform_copy.localPosition = this.transform.localPosition;
		m_transform_copy.localRotation = this.transform.localRotation;
		m_transform_copy.localScale = this.transform.localScale;

		// The copy is made while the piece is still at its authored pose, and its PuzzlePiece is
		// removed so it is only visual.
		m_backside = Instantiate(this.gameObject) as GameObject;
		Destroy(m_backside.GetComponent<PuzzlePiece>());

		m_backside.transform.parent = this.transform;
		// Mirroring X and turning 180° around Y (quaternion 0, 1, 0, 0) makes the copy show as the
		// piece's back face.
		m_backside.transform.localScale = new Vector3(-1, 1, 1);
		m_backside.transform.localRotation = new Quaternion(0, 1, 0, 0);
		m_backside.transform.localPosition = Vector3.zero;

		m_cached_local_rotation = transform.localRotation.eulerAngles;
		// Four full turns around Y are added so the flight spins four times; rotations are lerped
		// as Euler angles, which keeps whole turns that a quaternion would cancel.
		m_animation_start_local_rotation = m_cached_local_rotation + COLLECTION_ANIMATION_BEGIN_LOCAL_ROT_OFFSET;

		if (!m_item_base)
		{
			Debug.LogError("Puzzle piece " + this.gameObject.name + " has no item base connected to it.");
		}
		else if (index != m_item_base.get_item_identifier())
		{
			Debug.LogError("Puzzle piece " + this.gameObject.name + " has mismatched index (" + index + " - " + m_item_base.get_item_identifier() + ").");
		}

		if(game == null)
		{
			Debug.LogError("Puzzle piece " + this.gameObject.name + " was passed null GameClawz object in init.");
		}
		
		m_game = game;
		
		// The piece waits at the spawn point in its start rotation, hidden, until collect.
		transform.position = PuzzleManager.get_instance().get_puzzle_spawn_point().position;
		transform.localRotation = Quaternion.Euler(m_animation_start_local_rotation);
		
		DepthManager.setup_render_queue(gameObject, DepthManager.DepthValues.DEPTH_UI2);
		
		// A serialized renderer wins; otherwise the object's own renderer is cached.
		if (m_renderer)
		{
			m_renderer.enabled = false;
		}
		else if (renderer)
		{
			m_renderer = renderer;
			renderer.enabled = false;
		}
	}

	public ItemBase get_item_base()
	{
		return m_item_base;
	}
	
	public void update()
	{
		switch(m_state)
		{
		case PuzzlePieceState.UNCOLLECTED:
			break;
		case PuzzlePieceState.COLLECTING:
			// Goes from 0 to 1 over ANIMATION_DURATION seconds since collect; e.g. 2.5 s in gives
			// 0.5, halfway from spawn point to marker.
			float normalized_time = (Time.time - m_collected_timestamp) / ANIMATION_DURATION;
			if (normalized_time > 1)
			{
				set_collected(true);
				
				if(m_game)
				{
					m_game.shake_camera(1, PuzzleManager.get_instance().get_shake_magnitude());
				}
				
				PuzzleManager p_manager = PuzzleManager.get_instance();
				
				if (p_manager)
				{
					// The very first piece collected shows the first-collection screen instead of
					// a progress message; set_has_collected_first_piece then sends later pieces
					// down the message path.
					if (!p_manager.has_collected_first_piece())
					{
						GameUIManager ui_manager = GameUIManager.get_instance();
						if(ui_manager)
						{
							PrizesScreen prize_screen = ui_manager.get_prizes_screen();
							if (prize_screen)
							{
								gameObject.active = true;
								StartCoroutine(prize_screen.show_first_collection_and_show_tool_tips());
							}
						}
						
						p_manager.set_has_collected_first_piece(true);
					}
					else
					{
						// collection_offset turns the collection identifier into a board index
						// before the counts are read.
						int fixed_index = p_manager.collection_offset(m_item_base.get_collection_identifier());
						
					    // prize_collected has already set this piece's bit, so the count includes
					    // it; a full board shows the complete message.
					    if( p_manager.get_num_pieces_collected( fixed_index ) < p_manager.get_total_num_pieces(fixed_index) )
					    {
						    MessageManager.display_message_static(MessageManager.MessageTypes.MSG_PUZZLE_PIECE_COLLECTED, 
						            p_manager.get_num_pieces_collected(fixed_index).ToString() );
					    }
						else
						{
							MessageManager.display_message_static(MessageManager.MessageTypes.MSG_PUZZLE_SCREEN_COMPLETE);
						}
					}
				}
			}
			else
			{
				transform.position = Vector3.Lerp(PuzzleManager.get_instance().get_puzzle_spawn_point().position, m_transform_copy.position, normalized_time);
				transform.localRotation = Quaternion.Euler(Vector3.Lerp(m_animation_start_local_rotation, m_cached_local_rotation, normalized_time));
			}
			break;
		case PuzzlePieceState.COLLECTED:
			break;
		default:
			Debug.LogError("State of puzzle piece " + this.gameObject.name + " is invalid!");
			break;
		}
	}
	
	public void collect()
	{
		// Records the flight's start time; update does the movement.
		m_collected_timestamp = Time.time;
		m_state = PuzzlePieceState.COLLECTING;

		if (m_renderer)
		{
			m_renderer.enabled = true;
		}
		
		// Need to make the prize screen pop out, if it isn't already visible.
		GameUIManager ui_manager = GameUIManager.get_instance();
		if (ui_manager)
		{
			PrizesScreen prize_screen = ui_manager.get_prizes_screen();
			if (prize_screen)
			{
				prize_screen.show_puzzle();
				prize_screen.on_bring_in(true);
			}
		}
	}
	
	/// <summary>
	/// true snaps to the marker with the authored rotation and shows the piece; false hides it and
	/// returns it to uncollected without moving it.
	/// </summary>
	public void set_collected(bool collected)
	{
		if (collected)
		{
			transform.position = m_transform_copy.position;
			transform.localRotation = Quaternion.Euler(m_cached_local_rotation);
			m_state = PuzzlePieceState.COLLECTED;
			
			if (m_renderer)
			{
				m_renderer.enabled = true;
			}
		}
		else
		{
			renderer.enabled = false;
			m_state = PuzzlePieceState.UNCOLLECTED;
		}
	}

	public static System.Collections.Generic.IComparer<PuzzlePiece> get_index_comparer()
	{
		return new IndexComparer();
	}

	private enum PuzzlePieceState
	{
		UNCOLLECTED,
		COLLECTING,
		COLLECTED
	}

	const float ANIMATION_DURATION = 5.0f;
	/// <summary>
	/// Four full turns in degrees, added to the rest rotation's Y.
	/// </summary>
	static readonly Vector3 COLLECTION_ANIMATION_BEGIN_LOCAL_ROT_OFFSET = new Vector3(0, 4 * 360, 0);

		Vector3 initialPosition = new Vector3();
		Vector3 initialScale    = new Vector3();
		Quaternion initialRotation = new Quaternion();

		/// <summary>
		/// Marker transform created in init that holds where the piece belongs on the board.
		/// </summary>
		Transform m_transform_copy;
		Vector3 m_animation_start_local_rotation;
		Vector3 m_cached_local_rotation;

		PuzzlePieceState m_state = PuzzlePieceState.UNCOLLECTED;
		float m_collected_timestamp;
		GameObject m_light_obj;
		GameObject m_backside;
		GameClawz m_game;

		[SerializeField]
		ItemBase m_item_base;
		[SerializeField]
		Renderer m_renderer;
}
