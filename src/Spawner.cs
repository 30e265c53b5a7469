/*
 * Spawns, tracks, saves and restores the collectible items that drop into the scene. init picks
 * the low or normal prefab sets and caps for the device category. Each spawn method checks those
 * caps, finds a matching prefab and places it at a jittered point at the spawn location.
 * create_object then instantiates it, raises the per-type counters and records it in a linked
 * list. destroy_object and destroy_all undo those counts. The list is written to a per-scene
 * binary file, which load_instance_data replays through create_object. init must run before
 * spawning, since the prefab arrays and caps start unset.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class Spawner : MonoBehaviour {
	/// <summary>
	/// Written as the first int of every save file. Both readers ignore files holding any other
	/// value, so this must change whenever the record layout changes.
	/// </summary>
	private const int FILE_VERSION_NUMBER = 4;
	/// <summary>
	/// Half-width of the random x and z offset around the spawn location. With 0.25, each spawn
	/// lands within 0.25 units of it on both axes, at the same height.
	/// </summary>
	[SerializeField]
	private float m_deviation = 0.25f;

	/// <summary>
	/// Overall spawn caps per device category. init copies one of them into m_max_num_of_spawns and
	/// then subtracts the puzzle-piece allowance.
	/// </summary>
	[SerializeField]
	private int m_max_num_of_spawns_low = 20;
	[SerializeField]
	private int m_max_num_of_spawns_medium = 50;
	[SerializeField]
	private int m_max_num_of_spawns_high = 55;
	
	[SerializeField]
	private Transform m_spawn_location;
	
	[SerializeField]
	private ItemBase[] m_prizes_normal;
	[SerializeField]
	private ItemBase[] m_coins_normal;
	[SerializeField]
	private ItemBase[] m_puzzle_pieces_normal;

	/// <summary>
	/// Second puzzle-piece set, which init adds only in levels whose name contains "Halloween".
	/// </summary>
	[SerializeField]
	private ItemBase[] m_puzzle_pieces_normal_XMAS;
		
	[SerializeField]
	private ItemBase[]	m_prizes_low;
	[SerializeField]
	private ItemBase[]	m_coins_low;
	[SerializeField]
	private ItemBase[]	m_puzzle_pieces_low;

	[SerializeField]
	private ItemBase[]	m_puzzle_pieces_low_XMAS;
	
	/// <summary>
	/// Puzzle pieces have their own cap and are left out of the overall count, because
	/// get_number_of_spawns subtracts them.
	/// </summary>
	[SerializeField]
	private int m_max_num_of_puzzle_pieces = 2;
	[SerializeField]
	private int m_max_num_of_prizes = 5;
	[SerializeField]
	private int m_max_num_of_special_items = 5;

	[SerializeField]
	private ItemBase[] m_special_items;
	[SerializeField]
	private ItemBase[] m_special_items_low;
	/// <summary>
	/// On low devices the prize and special-item caps are divided by this and rounded up. A value
	/// of 0 or less leaves them unchanged.
	/// </summary>
	[SerializeField]
	private float m_low_spec_max_divider = 2.0f;
	
	/// <summary>
	/// Every item made by create_object. Each item keeps its own node, so destroy_object can remove
	/// it without searching the list.
	/// </summary>
	private LinkedList<ItemBase> m_instantiated_objects = new LinkedList<ItemBase>();
	/// <summary>
	/// Fixed orientation used by spawn_prize and spawn_puzzle_piece. The other paths, loading
	/// included, use a random rotation.
	/// </summary>
	private Quaternion m_initial_prize_rotation = Quaternion.Euler(-90, 180, 0);
	
	private ItemBase[] m_prizes;
	private ItemBase[] m_coins;
	/// <summary>
	/// One or two puzzle-piece arrays, searched in order by the puzzle spawn and load paths.
	/// </summary>
	private ItemBase[][] m_puzzle_pieces;	
	private ItemBase[] m_specials;
	
	//this variables are to control the above variables
	private int m_current_spawns;
	/// <summary>
	/// After init this excludes the puzzle allowance, matching get_number_of_spawns, which excludes
	/// spawned puzzles.
	/// </summary>
	private int m_max_num_of_spawns;

	private int m_current_prizes;
	private int m_current_puzzles;
	private int m_current_coins;
	private int m_current_special_items;
	/// <summary>
	/// The coin cap is what remains of the overall cap after the prize cap.
	/// </summary>
	private int m_max_num_of_coins;

	private static Spawner s_instance = null;
	
	/// <summary>
	/// The first Spawner to wake becomes the shared instance. Later ones only log an error and are
	/// not registered.
	/// </summary>
	public void Awake() {
		if( !s_instance ) {
			s_instance = this;
		}
		else {
			Debug.LogError ("More than one Spawner in scene" );
		}
	}
			
	public static Spawner get_instance() {
		return s_instance;
	}
		
	// Use this for initialization
	public void init(ScalabilityManager scal_mgr) {
		// Only a level name containing "Halloween" sets the flag. The Harvest branch, like any
		// other name, leaves it false.
		bool is_xmas = false;
		
		if ( Application.loadedLevelName.Contains("Halloween") ) {
			is_xmas = true;	
		}
		else if ( Application.loadedLevelName.Contains("Harvest") ) {
			is_xmas = false;	
		}
				
		// A category other than low, medium or high leaves m_max_num_of_spawns at its previous
		// value, which is 0 on the first call.
		ScalabilityManager.DeviceCategories device_category = scal_mgr.get_current_device_category();
		if( device_category == ScalabilityManager.DeviceCategories.DEVICE_LOW ) {
			m_max_num_of_spawns = m_max_num_of_spawns_low;	
			
			if ( is_xmas ) {
				m_puzzle_pieces = new ItemBase[2][];
				m_puzzle_pieces[0] = m_puzzle_pieces_low;
				m_puzzle_pieces[1] = m_puzzle_pieces_low_XMAS;
			}
			else {
				m_puzzle_pieces = new ItemBase[1][];
				m_puzzle_pieces[0] = m_puzzle_pieces_low;
			}
					
			m_prizes = m_prizes_low;
			m_coins = m_coins_low;
			m_specials = m_special_items_low;
			
			// With the defaults on a low device, prizes become CeilToInt(5 / 2.0) = 3 and special
			// items 3. Below, spawns become 20 - 2 = 18 and coins 18 - 3 = 15.
			if( m_low_spec_max_divider > 0.0f ) {
				m_max_num_of_prizes = Mathf.CeilToInt(m_max_num_of_prizes / m_low_spec_max_divider);
				m_max_num_of_special_items = Mathf.CeilToInt(m_max_num_of_special_items / m_low_spec_max_divider);
			}
		}
		else {
			if ( is_xmas ) {
				m_puzzle_pieces = new ItemBase[2][];
				m_puzzle_pieces[0] = m_puzzle_pieces_normal;
				m_puzzle_pieces[1] = m_puzzle_pieces_normal_XMAS;
			}
			else {
				m_puzzle_pieces = new ItemBase[1][];
				m_puzzle_pieces[0] = m_puzzle_pieces_normal;
			}

			m_prizes = m_prizes_normal;
			m_coins = m_coins_normal;
			m_specials = m_special_items;
					
			if( device_category == ScalabilityManager.DeviceCategories.DEVICE_MEDIUM ) {
				m_max_num_of_spawns = m_max_num_of_spawns_medium;
			}
			else if( device_category == ScalabilityManager.DeviceCategories.DEVICE_HIGH ) {
				m_max_num_of_spawns = m_max_num_of_spawns_high;
			}
		}
		
		// On a medium device with the defaults this gives 50 - 2 = 48 overall, leaving 48 - 5 = 43
		// for coins.
		m_max_num_of_spawns -= m_max_num_of_puzzle_pieces;
		m_max_num_of_coins = m_max_num_of_spawns - m_max_num_of_prizes;
	}
		
	/// <summary>
	/// Counts live non-puzzle spawns only, so puzzle pieces never use up the overall cap.
	/// </summary>
	public int get_number_of_spawns() {
		return m_current_spawns - m_current_puzzles;
	}
	
	public int get_max_number_of_spawns() {
		return m_max_num_of_spawns;
	}
	
	public GameObject spawn_random_item_of_type(ItemBase.ItemType type) {
		return spawn_random_item_of_type(type, true);
	}

	/// <summary>
	/// Recreates the kind of item a prefab describes, with every cap bypassed. Prizes pass the item
	/// identifier as the rarity, and puzzle pieces go through PuzzleManager with the collection
	/// offset it computes.
	/// </summary>
	public GameObject spawn_from_prefab(ItemBase item) {
		if( !item )
			return null;

		switch (item.get_item_type()) {
		case ItemBase.ItemType.ITEM_COIN:
			return (GameBase.get_instance () as GameClawz).create_coin (false);
		case ItemBase.ItemType.ITEM_PRIZE:
			return spawn_prize (item.get_collection_identifier (), (CollectionSetManager.RarityTypes)item.get_item_identifier (), false);
		case ItemBase.ItemType.ITEM_PUZZLE:
			return PuzzleManager.get_instance().spawn_specific_puzzle_piece(PuzzleManager.get_instance().collection_offset(item.get_collection_identifier ()), item.get_item_identifier ());
		case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
			return spawn_special_item (item.get_item_identifier (), false);
		default:
			return null;
		}
	}
	
	/// <summary>
	/// Random choice is left to the coin, prize and puzzle managers. Special items pass -1 so
	/// spawn_special_item picks a random index, and any other type returns null.
	/// </summary>
	public GameObject spawn_random_item_of_type(ItemBase.ItemType type, bool use_limit) {
		switch(type) {
		case ItemBase.ItemType.ITEM_NONE:
			return null;
		case ItemBase.ItemType.ITEM_COIN:
			return (GameBase.get_instance() as GameClawz).create_coin(use_limit);
		case ItemBase.ItemType.ITEM_PRIZE:
			return CollectionSetManager.get_instance().create_random_prize(use_limit, false);
		case ItemBase.ItemType.ITEM_PUZZLE:
			return PuzzleManager.get_instance().spawn_random_puzzle_piece(use_limit);
		case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
			return spawn_special_item(-1, use_limit);
		}
		return null;
	}
	
	/// <summary>
	/// Re-drops an existing object from rest. It gets the same jitter as a fresh spawn, and its
	/// rigidbody is made dynamic with velocity cleared.
	/// </summary>
	public void reset_object_position(GameObject game_object) {
		Vector3 position;
		position.x = m_spawn_location.position.x + Random.Range(-m_deviation, m_deviation);
		position.y = m_spawn_location.position.y;
		position.z = m_spawn_location.position.z + Random.Range(-m_deviation, m_deviation);
		game_object.rigidbody.isKinematic = false;
		game_object.rigidbody.velocity = Vector3.zero;
		game_object.transform.position = position;		
	}
	
	public GameObject spawn_prize(Prize prize_script, bool uses_limit) {
		return spawn_prize(prize_script.get_collection_id(), prize_script.get_rarity_type(), uses_limit);
	}
	
	/// <summary>
	/// With the limit on, both the overall cap and the prize cap must have room. The first prefab
	/// in m_prizes matching the collection and rarity is used. If none matches, it returns null and
	/// plays no sound.
	/// </summary>
	public GameObject spawn_prize(int collection_id, CollectionSetManager.RarityTypes rarity_type, bool uses_limit) {
		if( uses_limit ) {
			if( get_number_of_spawns() >= m_max_num_of_spawns || !can_spawn_prize() ) {
				return null;				
			}
		}

		SoundManager sound_manager = SoundManager.get_instance();
		foreach( ItemBase prize in m_prizes ) {
			if( prize.is_correct_item(ItemBase.ItemType.ITEM_PRIZE, collection_id, (int)rarity_type) ) {
				
				Vector3 position;
				position.x = m_spawn_location.position.x + Random.Range(-m_deviation, m_deviation);
				position.y = m_spawn_location.position.y;
				position.z = m_spawn_location.position.z + Random.Range(-m_deviation, m_deviation);
												
				if( sound_manager ) {
					sound_manager.play_sound(SoundItem.SoundEnum.SOUND_PRIZE_FALL, false);
				}
				return create_object(prize, position, m_initial_prize_rotation);
			}
		}

		return null;
	}
	
	public GameObject spawn_special_item(int item_id, bool uses_limit) {
		if( uses_limit ) {
			if( get_number_of_spawns() >= m_max_num_of_spawns || !can_spawn_special_item() ) {
				return null;				
			}			
		}
	
		SoundManager sound_manager = SoundManager.get_instance();
		
		if (m_specials.Length <= 0) {
			Debug.LogError ("m_specials.Length = " + m_specials.Length);	
		}
		// An id that MathHelper.within rejects is replaced by a random index. Integer Random.Range
		// excludes its upper bound, so with 3 items it returns 0 to 11, and shifting right by 2
		// gives 0 to 2.
		if (!MathHelper.within(item_id, 0, m_specials.Length)) {
			item_id = (Random.Range(0, m_specials.Length << 2) >> 2);			
		}
		
		ItemBase item = m_specials[item_id];
		// The prefab at that index must report itself as a special item with that same id.
		// Otherwise nothing spawns and an error is logged.
		if( item && item.is_correct_item(ItemBase.ItemType.ITEM_SPECIAL_ITEM, item_id) ) {
			Vector3 position;
			position.x = m_spawn_location.position.x + Random.Range(-m_deviation, m_deviation);
			position.y = m_spawn_location.position.y;
			position.z = m_spawn_location.position.z + Random.Range(-m_deviation, m_deviation);

			if( sound_manager ) {
				sound_manager.play_sound(SoundItem.SoundEnum.SOUND_SPECIAL_ITEM_FALL, false);
			}
			return create_object(item, position);
		}

		Debug.LogError("Trying to spawn a special item. but item is not special");
		return null;
	}
	
	/// <summary>
	/// Same pattern as spawn_prize, but it matches a coin prefab by identifier and places it with a
	/// random rotation.
	/// </summary>
	public GameObject spawn_coin(int identifier, bool uses_limit) {
		if( uses_limit ) {
			if( get_number_of_spawns() >= m_max_num_of_spawns || !can_spawn_coin() ) {
				return null;				
			}			
		}
		
		SoundManager sound_manager = SoundManager.get_instance();
		
		foreach( ItemBase coin in m_coins ) {
			if( coin.is_correct_item(ItemBase.ItemType.ITEM_COIN, identifier) ) {
				Vector3 position;
				position.x = m_spawn_location.position.x + Random.Range(-m_deviation, m_deviation);
				position.y = m_spawn_location.position.y;
				position.z = m_spawn_location.position.z + Random.Range(-m_deviation, m_deviation);
			
				if( sound_manager ) {
					sound_manager.play_sound(SoundItem.SoundEnum.SOUND_COIN_FALL, false);
				}
				return create_object(coin, position);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Only the puzzle cap is checked, never the overall cap. The arrays are searched in order, and
	/// the first prefab matching the piece's item base wins.
	/// </summary>
	public GameObject spawn_puzzle_piece(PuzzlePiece puzzle_piece, bool uses_limit) {
		if( uses_limit ) {
			if( !can_spawn_puzzle_piece() ) {
				return null;
			}
		}
		
		SoundManager sound_manager = SoundManager.get_instance();
		ItemBase search_item = puzzle_piece.get_item_base();
		foreach (ItemBase[] puzzle_pieces in m_puzzle_pieces)
		{
			foreach( ItemBase item in puzzle_pieces ) {
				if( item.is_correct_item(search_item) ) {
					Vector3 position;
					position.x = m_spawn_location.position.x + Random.Range(-m_deviation, m_deviation);
					position.y = m_spawn_location.position.y;
					position.z = m_spawn_location.position.z + Random.Range(-m_deviation, m_deviation);
					
					if( sound_manager ) {
						sound_manager.play_sound(SoundItem.SoundEnum.SOUND_PUZZLE_FALL, false);
					}
					return create_object(item, position, m_initial_prize_rotation);
				}
			}
		}

		return null;
	}
	
	/// <summary>
	/// Shared creation step for every spawn and for loading. The clone is parented under the
	/// spawner and counted by the prefab's type. Puzzle pieces pass 5 as the time value to init,
	/// all others 2.
	/// </summary>
	private GameObject create_object(ItemBase item, Vector3 location, Quaternion rotation) {
		GameObject instance = (GameObject) GameObject.Instantiate(item.gameObject);
		ItemBase new_item = instance.GetComponent<ItemBase>();
		new_item.transform.parent = gameObject.transform;
		new_item.transform.position = location;
		new_item.transform.rotation = rotation;		
		
		m_current_spawns++;
		
		FXManager fx_manager = FXManager.get_instance();
		float destroy_after_time = 2;
		switch( item.get_item_type() ) {
		case ItemBase.ItemType.ITEM_COIN:
			m_current_coins++;
			break;
		case ItemBase.ItemType.ITEM_PRIZE:
			m_current_prizes++;
			break;
		case ItemBase.ItemType.ITEM_PUZZLE:
			if( fx_manager ) {
				fx_manager.activate_fx(FXManager.FXTypes.FX_PUZZLE, new_item.transform);
			}
			m_current_puzzles++;
			destroy_after_time = 5.0f;
			break;
		case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
			if( fx_manager ) {
				fx_manager.activate_fx(FXManager.FXTypes.FX_SPECIAL_ITEM, new_item.transform);
			}
			m_current_special_items++;
			break;
		}
				
		// AddLast returns the new node, which the item stores so that destroy_object and
		// destroy_all can reach it.
		new_item.init(m_instantiated_objects.AddLast(new_item), destroy_after_time);
		return instance;		
	}
	
	/// <summary>
	/// Starts from Random.rotation, then applies the half turn below when the object's up axis has
	/// a positive dot product with the camera's forward axis.
	/// </summary>
	private GameObject create_object(ItemBase item, Vector3 location) {
		GameObject game_object = create_object(item, location, Random.rotation);
		//if the up is not pointing the direction of the camera fix it
		if( Vector3.Dot(game_object.transform.up, Camera.main.transform.forward) > 0 ) {
			game_object.transform.rotation *= Quaternion.Euler(0, 180, 0);
		}
		return game_object;
		
	}

	/// <summary>
	/// Each cap check is a strict less-than, so a cap of 0 blocks that type whenever limits are
	/// used.
	/// </summary>
	public bool can_spawn_coin() {
		return m_current_coins < m_max_num_of_coins;
	}
	
	public bool can_spawn_puzzle_piece() {
		return m_current_puzzles < m_max_num_of_puzzle_pieces;
	}
	
	public bool can_spawn_prize() {
		return m_current_prizes < m_max_num_of_prizes;
	}
	
	public bool can_spawn_special_item() {
		return m_current_special_items < m_max_num_of_special_items;		
	}

	/// <summary>
	/// Items without a node reference are refused with a warning and left alive. Otherwise the
	/// counters drop by the instance's type, mirroring create_object.
	/// </summary>
	public void destroy_object(ItemBase item) {
		if( item == null || item.get_node_reference() == null ) 
		{
			Debug.LogWarning("Item or item node reference is null!!!");
			return;
		}

		m_instantiated_objects.Remove(item.get_node_reference());
		switch(item.get_item_type()) {
		case ItemBase.ItemType.ITEM_COIN:
			m_current_coins--;
			break;
		case ItemBase.ItemType.ITEM_PRIZE:
			m_current_prizes--;
			break;
		case ItemBase.ItemType.ITEM_PUZZLE: {
				m_current_puzzles--;
				// The save runs after the node was removed above, so the departing piece is not in
				// the written file.
				GameBase game_base = GameBase.get_instance();
				if( game_base ) {
					save_instance_data(game_base.get_scene_number());
				}
				break;
			}
		case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
			m_current_special_items--;
			break;
		}
		m_current_spawns--;
		Destroy(item.gameObject);		
	}
	
	private static string GetiPhoneDocumentsPath() {
		return Application.persistentDataPath; 
	}
	
	/// <summary>
	/// Record layout: int version, int count, then for each item an int type, an int collection id
	/// for prizes and puzzle pieces only, an int item id and three position floats. Scene 3 writes
	/// save3.dat in the persistent data path, deleting any older file first.
	/// </summary>
	public void save_instance_data(int scene_number) {
		string path = GetiPhoneDocumentsPath() + "/save" + scene_number + ".dat";

		if( File.Exists(path) ) {
			File.Delete(path);			
		}
		
		//now write it
		BinaryWriter writer = new BinaryWriter(File.Create(path));
		
		writer.Write(FILE_VERSION_NUMBER);
		
		// Only live entries are counted, as only they are written below.
		int saved_item_count = System.Linq.Enumerable.Count(m_instantiated_objects, item => item != null);
		
		// The count must equal the records written below, because both readers loop exactly that
		// many times.
		writer.Write(saved_item_count);
		foreach(ItemBase item in m_instantiated_objects) {
			if( item ) {
				writer.Write((int)item.get_item_type());
				
				if( item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE || 
					item.get_item_type() == ItemBase.ItemType.ITEM_PUZZLE ) {
					writer.Write(item.get_collection_identifier());
				}
				
				writer.Write(item.get_item_identifier());
				writer.Write(item.transform.position.x);
				writer.Write(item.transform.position.y);
				writer.Write(item.transform.position.z);
			}
		}
		
		writer.Close();
	}
	
	/// <summary>
	/// Replays a save file through create_object. Restored items raise the per-type counters even
	/// though no cap is checked. A missing file or a version mismatch loads nothing.
	/// </summary>
	public void load_instance_data(int scene_number) {
		string path = GetiPhoneDocumentsPath() + "/save" + scene_number + ".dat";
	
		// Read only for prize and puzzle records, the only types that use it.
		int collection_id = -1;
		Vector3 position;
		ItemBase.ItemType item_type;
		int item_id;
		
		if(File.Exists(path)) {
			using BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open));
			
			int version = reader.ReadInt32();
			
			if( version != FILE_VERSION_NUMBER ) {
				reader.Close();
				return;
			}
			
			int saved_item_count = reader.ReadInt32();
			
			for(int i = 0; i < saved_item_count; i++) {
				item_type = (ItemBase.ItemType)reader.ReadInt32();
				if( ItemBase.ItemType.ITEM_PRIZE == item_type || ItemBase.ItemType.ITEM_PUZZLE == item_type ) {
					collection_id = reader.ReadInt32();
				}
				item_id = reader.ReadInt32();
				position.x = reader.ReadSingle();
				position.y = reader.ReadSingle();
				position.z = reader.ReadSingle();
							
				switch( item_type ) {
				case ItemBase.ItemType.ITEM_COIN:
					foreach( ItemBase current_item in m_coins ) {
						if( current_item.is_correct_item(item_type, item_id)) {
							create_object(current_item, position);
							break;
						}
					}
					break;
				case ItemBase.ItemType.ITEM_PRIZE:
					foreach( ItemBase current_item in m_prizes ) {
						if( current_item.is_correct_item(item_type, collection_id, item_id)) {
							create_object(current_item, position);
							break;
						}
					}
					break;
				case ItemBase.ItemType.ITEM_PUZZLE:
					// The break leaves only the inner loop, so each remaining puzzle array is
					// still searched.
					foreach (ItemBase[] current_puzzle_pieces in m_puzzle_pieces)
					{
						foreach( ItemBase current_item in current_puzzle_pieces ) {
							if( current_item.is_correct_item(item_type, collection_id, item_id)) {
								create_object(current_item, position);
								break;
							}	
						}
					}
					break;
				case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
					foreach( ItemBase current_item in m_specials ) {
						if( current_item.is_correct_item(item_type, item_id)) {
							create_object(current_item, position);
							break;
						}
					}
					break;
				// An unknown type means the rest of the file cannot be followed. Pushing the loop
				// counter to the end stops reading.
				default:
					Debug.LogError("Error Loading from file");
					i = saved_item_count;
					break;
				}
			}
			
			reader.Close();
		}
	}
	
	/// <summary>
	/// Scans the save file without spawning anything and returns true at the first puzzle record.
	/// Prize records have their extra collection id skipped. A missing file, a wrong version or no
	/// puzzle record returns false.
	/// </summary>
	public bool is_puzzle_piece_in_scene(int scene_number) {
		string path = GetiPhoneDocumentsPath() + "/save" + scene_number + ".dat";

		if(!File.Exists(path)) {
			return false;
		}

		using BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open));
					
		int version = reader.ReadInt32();
						
		if( version != FILE_VERSION_NUMBER ) {
			reader.Close();
			return false;
		}
		
		int saved_item_count = reader.ReadInt32();
		ItemBase.ItemType item_type;
		for(int current_loop = 0; current_loop < saved_item_count; current_loop++) {
			item_type = (ItemBase.ItemType)reader.ReadInt32();
			if( ItemBase.ItemType.ITEM_PUZZLE == item_type  ) {
				reader.Close();
				return true;
			} else if( ItemBase.ItemType.ITEM_PRIZE == item_type ) {
				reader.ReadInt32();
			}
			reader.ReadInt32();
			reader.ReadSingle();
			reader.ReadSingle();
			reader.ReadSingle();
		}
		
		reader.Close();
		return false;
	}
	
	public ItemBase[] get_coin_array() {
		return m_coins;
	}
		
	public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius) {
		cause_explosion_to_spawned_objects(explosionForce, explosionPosition, explosionRadius, 0.0f, ForceMode.Force);
	}
	
	public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
		cause_explosion_to_spawned_objects(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
	}
		
	/// <summary>
	/// Pushes every live item that has a rigidbody with Unity's explosion force and turns off its
	/// collision with the claw. The shorter overloads pass an upward modifier of 0 and
	/// ForceMode.Force.
	/// </summary>
	public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) {
		foreach( ItemBase item in m_instantiated_objects ) {
			if( item && item.rigidbody ) {
				item.rigidbody.AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, mode);	
				item.turn_off_collision_with_claw();
			}
		}
	}
	
	/// <summary>
	/// Interactive items are dynamic, use gravity and can be redeemed. Non-interactive ones are
	/// kinematic, ignore gravity and cannot be redeemed.
	/// </summary>
	public void set_all_objects_interactive(bool interactive) {
		foreach( ItemBase item in m_instantiated_objects ) {
				item.rigidbody.isKinematic = !interactive;
				item.rigidbody.useGravity = interactive;
				item.set_can_be_redeemed(interactive);
		}		
	}
	
	/// <summary>
	/// Each non-puzzle item has its collider disabled and its redeemable flag set. Its rigidbody is
	/// woken so a sleeping body is simulated again.
	/// </summary>
	public void set_collision_flag_all_objects_except_puzzle_pieces( bool flag, bool objects_are_redeemable ) {
		foreach( ItemBase item in m_instantiated_objects ) {
			if( item.get_item_type() != ItemBase.ItemType.ITEM_PUZZLE) {

				if( item.collider ) {
					item.collider.enabled = false;	
				}
				item.set_can_be_redeemed(objects_are_redeemable);
				if( item.rigidbody ) {
					item.rigidbody.WakeUp();
				}
			}
		}
	}
		
	/// <summary>
	/// Rebuilds the list with only the kept items and re-tallies every counter from zero. For
	/// example, destroy_all(true, false, false, false) destroys coins, leaves m_current_coins at 0
	/// and keeps prizes, puzzles and special items.
	/// </summary>
	public void destroy_all(bool destroy_coins, bool destroy_special_gems, bool destroy_prizes, bool destroy_puzzle_pieces) {
		LinkedList<ItemBase> new_objects = new LinkedList<ItemBase>();
		m_current_spawns = 0;
		
		m_current_prizes = 0;
		m_current_puzzles = 0;
		m_current_coins = 0;
		m_current_special_items = 0;
		ItemBase.ItemType item_type;
		foreach(ItemBase item in m_instantiated_objects) {
			item_type = item.get_item_type();
			
			//only keep the items that should be kept after leaving the level
			if( (item_type == ItemBase.ItemType.ITEM_COIN && !destroy_coins) ||
				(item_type == ItemBase.ItemType.ITEM_SPECIAL_ITEM && !destroy_special_gems) ||
				(item_type == ItemBase.ItemType.ITEM_PRIZE && !destroy_prizes) ||
				(item_type == ItemBase.ItemType.ITEM_PUZZLE && !destroy_puzzle_pieces)) {
				
				// Each kept item is moved onto a node of the new list, because its old node
				// belongs to the list being discarded.
				item.set_reference(new_objects.AddLast(item));
				//tally each type of items
				m_current_spawns++;
				if(item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE) {
					m_current_prizes++;
				}
				else if(item.get_item_type() == ItemBase.ItemType.ITEM_PUZZLE) {
					m_current_puzzles++;
				}
				else if(item.get_item_type() == ItemBase.ItemType.ITEM_COIN){
					m_current_coins++;
				}
				else {
					// Any type other than prize, puzzle or coin is counted as a special item.
					m_current_special_items++;
				}
			}
			else {
				Destroy(item.gameObject);
			}
		}
		
		m_instantiated_objects = new_objects;		
	}
}
