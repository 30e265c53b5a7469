using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the game's particle effects: each activation instantiates the effect prefab of its type
/// and destroys the copy when its lifetime is over.
/// </summary>
public class FXManager : MonoBehaviour
{
	public enum FXTypes
	{
		FX_PUZZLE,
		FX_SPECIAL_ITEM,
		FX_COIN_COLLECTED,
		FX_HEAVY_PICKUP,
		FX_VERY_HEAVY_PICKUP,
		FX_LEVEL_UP,
	}

	/// <summary>
	/// Indexed by (int)FXTypes. A missing entry plays nothing.
	/// </summary>
	[SerializeField] private GameObject[] m_fx_prefabs = null;
	/// <summary>
	/// Used when an activation gives no lifetime of its own.
	/// </summary>
	[SerializeField] private float m_fx_lifetime = 2.0f;

	private static FXManager s_instance = null;

	public void Awake()
	{
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one FXManager in scene");
		}
	}

	public static FXManager get_instance()
	{
		return s_instance;
	}

	/// <summary>
	/// Plays the effect on parent, which it follows and is destroyed with.
	/// </summary>
	public void activate_fx(FXTypes type, Transform parent)
	{
		StartCoroutine(fx_coroutine(type, parent.position, parent, 1.0f, 0.0f, 0.0f));
	}

	/// <summary>
	/// Plays the effect at position after delay seconds; intensity scales its particle emission. A
	/// lifetime of 0 or less means the default lifetime.
	/// </summary>
	public void activate_fx(FXTypes type, Vector3 position, float intensity, float delay, float lifetime)
	{
		StartCoroutine(fx_coroutine(type, position, null, intensity, delay, lifetime));
	}

	/// <summary>
	/// Plays the effect at its prefab's own position moved by (x, y, z).
	/// </summary>
	public void activate_fx(FXTypes type, float x, float y, float z)
	{
		GameObject prefab = get_prefab(type);
		if(prefab)
		{
			StartCoroutine(fx_coroutine(type, prefab.transform.position + new Vector3(x, y, z), null, 1.0f, 0.0f, 0.0f));
		}
	}

	private GameObject get_prefab(FXTypes type)
	{
		if(m_fx_prefabs != null && MathHelper.within((int)type, 0, m_fx_prefabs.Length))
		{
			return m_fx_prefabs[(int)type];
		}
		return null;
	}

	/// <summary>
	/// With no delay the effect exists when the activation returns, since a coroutine runs up to
	/// its first yield at once.
	/// </summary>
	private IEnumerator fx_coroutine(FXTypes type, Vector3 position, Transform parent, float intensity, float delay, float lifetime)
	{
		GameObject prefab = get_prefab(type);
		if(!prefab)
		{
			yield break;
		}
		if(delay > 0.0f)
		{
			yield return new WaitForSeconds(delay);
		}

		GameObject fx = (GameObject)Instantiate(prefab, position, prefab.transform.rotation);
		if(parent)
		{
			fx.transform.parent = parent;
		}
		foreach(ParticleEmitter emitter in fx.GetComponentsInChildren<ParticleEmitter>())
		{
			emitter.minEmission *= intensity;
			emitter.maxEmission *= intensity;
		}

		yield return new WaitForSeconds(lifetime > 0.0f ? lifetime : m_fx_lifetime);
		if(fx)
		{
			Destroy(fx);
		}
	}
}
