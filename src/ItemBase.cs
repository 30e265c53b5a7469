using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One item in the pit: a coin, a prize, a puzzle piece or a special item (gem). Its identity is
/// in serialized fields, so it can be read from an uninstantiated prefab. It attaches itself to the
/// claw it touches, and it is collected (resolved) at the top of the claw's rise or when it falls
/// into the basket.
/// </summary>
public class ItemBase : MonoBehaviour
{
	/// <summary>
	/// Written to the save file as an int, so the values must not change. ITEM_NONE must stay 0: a
	/// reward tier left at the default spawns nothing.
	/// </summary>
	public enum ItemType
	{
		ITEM_NONE = 0,
		ITEM_COIN,
		ITEM_PRIZE,
		ITEM_PUZZLE,
		ITEM_SPECIAL_ITEM,
	}

	/// <summary>
	/// Indexes the weights given to PrizeClawManager.init_item_weights, so the values run from 0
	/// and one apart, lightest first.
	/// </summary>
	public enum ItemWeight
	{
		LIGHT = 0,
		HEAVY,
		VERY_HEAVY,
	}

	// How far the held item slips down the claw per unit of instability.
	private const float c_slip_distance = 0.02f;
	// Share of the gap to the magnet target closed each physics step.
	private const float c_magnet_pull_rate = 0.1f;
	private const float c_resize_duration = 0.5f;
	private const float c_claw_collision_off_time = 2.0f;

	[SerializeField] private ItemType m_item_type = ItemType.ITEM_NONE;
	/// <summary>
	/// Coins: the coin's value. Prizes: the (int)CollectionSetManager.RarityTypes. Puzzle pieces: the
	/// piece index on its board. Special items: the index in the Spawner's special item arrays.
	/// </summary>
	[SerializeField] private int m_item_identifier = 0;
	/// <summary>
	/// Prizes: the collection set id. Puzzle pieces: the board (one more than the board in
	/// "Harvest" scenes).
	/// </summary>
	[SerializeField] private int m_collection_identifier = 0;
	[SerializeField] private ItemWeight m_item_weight = ItemWeight.LIGHT;
	/// <summary>
	/// True: collected when the claw reaches the top. False: carried to the basket and released.
	/// </summary>
	[SerializeField] private bool m_collected_at_top = false;
	[SerializeField] private bool m_does_not_spawn_normally = false;
	/// <summary>
	/// The bonus a special item fires when collected.
	/// </summary>
	[SerializeField] private BonusManager.BonusTypes m_bonus_type = BonusManager.BonusTypes.BONUS_NONE;
	[SerializeField] private float m_xp = 1.0f;

	private LinkedListNode<ItemBase> m_node_reference = null;
	private bool m_can_be_redeemed = true;
	private bool m_resolved = false;
	private bool m_collides_with_claw = true;
	private Vector3 m_original_scale;
	private float m_lowered_distance = 0.0f;
	private GameObject m_magnet_target = null;
	private bool m_magnet_pull = false;
	/// <summary>
	/// Bumped to stop a running resize.
	/// </summary>
	private int m_resize_id = 0;

	public void Awake()
	{
		m_original_scale = transform.localScale;
	}

	/// <summary>
	/// Called by the Spawner on the new instance. A collected item leaves play at once (see
	/// resolve_object), so destroy_after_time is not needed.
	/// </summary>
	public void init(LinkedListNode<ItemBase> node, float destroy_after_time)
	{
		m_node_reference = node;
	}

	public void set_reference(LinkedListNode<ItemBase> node)
	{
		m_node_reference = node;
	}

	public LinkedListNode<ItemBase> get_node_reference()
	{
		return m_node_reference;
	}

	public ItemType get_item_type()
	{
		return m_item_type;
	}

	public int get_item_identifier()
	{
		return m_item_identifier;
	}

	public int get_collection_identifier()
	{
		return m_collection_identifier;
	}

	/// <summary>
	/// The collection is not compared.
	/// </summary>
	public bool is_correct_item(ItemType type, int item_id)
	{
		return m_item_type == type && m_item_identifier == item_id;
	}

	public bool is_correct_item(ItemType type, int collection_id, int item_id)
	{
		return is_correct_item(type, item_id) && m_collection_identifier == collection_id;
	}

	/// <summary>
	/// False for a null item.
	/// </summary>
	public bool is_correct_item(ItemBase other)
	{
		return other && is_correct_item(other.m_item_type, other.m_collection_identifier, other.m_item_identifier);
	}

	public bool does_not_spawn_normally()
	{
		return m_does_not_spawn_normally;
	}

	public bool is_collected_at_top()
	{
		return m_collected_at_top;
	}

	public void set_collected_at_top(bool collected_at_top)
	{
		m_collected_at_top = collected_at_top;
	}

	public void set_can_be_redeemed(bool can_be_redeemed)
	{
		m_can_be_redeemed = can_be_redeemed;
	}

	public ItemWeight get_item_weight()
	{
		return m_item_weight;
	}

	public void set_item_weight(ItemWeight weight)
	{
		m_item_weight = weight;
	}

	/// <summary>
	/// Grants the reward and xp, plays the collected sound and removes the item through the Spawner
	/// at once, so the claw lets go of it and it is never saved back into the pit. Does nothing
	/// while the item cannot be redeemed, or the second time.
	/// </summary>
	public void resolve_object()
	{
		if(m_resolved || !m_can_be_redeemed)
		{
			return;
		}
		m_resolved = true;

		Player player = Player.get_instance();
		SoundItem.SoundEnum sound = SoundItem.SoundEnum.SOUND_NONE;
		switch(m_item_type)
		{
		case ItemType.ITEM_COIN:
			if(player)
			{
				player.change_current_bonus_currency(m_item_identifier, true, true);
			}
			sound = SoundItem.SoundEnum.SOUND_COIN_COLLECTED;
			break;
		case ItemType.ITEM_PRIZE:
			CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
			if(collection_set_manager)
			{
				collection_set_manager.increment_prize(m_collection_identifier, (CollectionSetManager.RarityTypes)m_item_identifier, 1);
			}
			sound = SoundItem.SoundEnum.SOUND_PRIZE_COLLECTED;
			break;
		case ItemType.ITEM_PUZZLE:
			PuzzleManager puzzle_manager = PuzzleManager.get_instance();
			if(puzzle_manager)
			{
				puzzle_manager.prize_collected(puzzle_manager.collection_offset(m_collection_identifier), m_item_identifier);
			}
			sound = SoundItem.SoundEnum.SOUND_PUZZLE_COLLECTED;
			break;
		case ItemType.ITEM_SPECIAL_ITEM:
			BonusManager bonus_manager = BonusManager.get_instance();
			if(bonus_manager)
			{
				bonus_manager.activate_bonus(m_bonus_type, false);
			}
			sound = SoundItem.SoundEnum.SOUND_SPECIAL_ITEM_COLLECTED;
			break;
		}

		if(player && m_xp > 0.0f)
		{
			player.gain_xp(m_xp, true);
		}

		SoundManager sound_manager = SoundManager.get_instance();
		if(sound_manager)
		{
			sound_manager.play_sound(sound, false);
		}

		Spawner.get_instance().destroy_object(this);
	}

	public void OnCollisionEnter(Collision collision)
	{
		touched(collision.collider);
	}

	public void OnTriggerEnter(Collider other)
	{
		touched(other);
	}

	/// <summary>
	/// The basket collects a redeemable item. Any part of the current claw attaches the item (the
	/// claw manager refuses it outside a grab) and tags it for the magnet power while that is on.
	/// </summary>
	private void touched(Collider other)
	{
		if(m_resolved || !other)
		{
			return;
		}

		GameClawz game = GameBase.get_instance() as GameClawz;
		if(game && other == game.get_basket_trigger())
		{
			resolve_object();
			return;
		}

		PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();
		if(!prize_claw_manager || !m_collides_with_claw)
		{
			return;
		}
		PrizeClaw claw = prize_claw_manager.get_current_prize_claw();
		if(!claw)
		{
			return;
		}
		for(Transform t = other.transform; t; t = t.parent)
		{
			if(t == claw.transform)
			{
				BonusManager bonus_manager = BonusManager.get_instance();
				if(bonus_manager && bonus_manager.is_magnet_claw_enabled())
				{
					bonus_manager.register_magnet_claw_hit(this);
				}
				claw.attach_object(this);
				return;
			}
		}
	}

	public void reset_scale()
	{
		transform.localScale = m_original_scale;
	}

	/// <summary>
	/// The held item slips down the claw by amount times the slip distance, plus offset. reset
	/// first puts it back where it was grabbed.
	/// </summary>
	public void lower_object(Vector3 offset, float amount, bool reset)
	{
		if(reset)
		{
			transform.position = transform.position + Vector3.up * m_lowered_distance;
			m_lowered_distance = 0.0f;
		}
		float distance = amount * c_slip_distance;
		transform.position = transform.position + offset + Vector3.down * distance;
		m_lowered_distance += distance;
	}

	/// <summary>
	/// Pulls the item to the grab position over time seconds (the tractor beam's guaranteed grab).
	/// </summary>
	public void start_grabbed_coroutines(Transform grab_position, float time)
	{
		StartCoroutine(move_to_grab_position_coroutine(grab_position, time));
	}

	private IEnumerator move_to_grab_position_coroutine(Transform grab_position, float time)
	{
		Vector3 start_position = transform.position;
		float t = 0.0f;
		while(grab_position && t < 1.0f)
		{
			t += Time.fixedDeltaTime / time;
			transform.position = Vector3.Lerp(start_position, grab_position.position, t);
			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// For a while after an explosion the item does not attach to the claw.
	/// </summary>
	public void turn_off_collision_with_claw()
	{
		m_collides_with_claw = false;
		Invoke("turn_on_collision_with_claw", c_claw_collision_off_time);
	}

	private void turn_on_collision_with_claw()
	{
		m_collides_with_claw = true;
	}

	/// <summary>
	/// Pulls the item toward target every physics step until set_magnet_pull(false).
	/// </summary>
	public void magneto_to_this(GameObject target)
	{
		m_magnet_target = target;
		if(!m_magnet_pull)
		{
			m_magnet_pull = true;
			StartCoroutine(magnet_pull_coroutine());
		}
	}

	public void set_magnet_pull(bool pull)
	{
		m_magnet_pull = pull;
	}

	private IEnumerator magnet_pull_coroutine()
	{
		while(m_magnet_pull && m_magnet_target)
		{
			transform.position = Vector3.Lerp(transform.position, m_magnet_target.transform.position, c_magnet_pull_rate);
			yield return new WaitForFixedUpdate();
		}
		m_magnet_pull = false;
	}

	/// <summary>
	/// Shrinks the item, and with it its collider, to half size so magnet-pulled items clump
	/// around the held one.
	/// </summary>
	public void halve_collision()
	{
		cancel_resize();
		transform.localScale = m_original_scale * 0.5f;
	}

	public void cancel_resize()
	{
		++m_resize_id;
	}

	/// <summary>
	/// After time_before_resize seconds, grows the item back to its original size.
	/// </summary>
	public void reset_collision(float time_before_resize)
	{
		StartCoroutine(reset_collision_coroutine(++m_resize_id, time_before_resize));
	}

	private IEnumerator reset_collision_coroutine(int resize_id, float time_before_resize)
	{
		yield return new WaitForSeconds(time_before_resize);
		Vector3 start_scale = transform.localScale;
		float t = 0.0f;
		while(resize_id == m_resize_id && t < 1.0f)
		{
			t += Time.fixedDeltaTime / c_resize_duration;
			transform.localScale = Vector3.Lerp(start_scale, m_original_scale, t);
			yield return new WaitForFixedUpdate();
		}
	}
}
