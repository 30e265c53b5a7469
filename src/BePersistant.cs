using UnityEngine;

/// <summary>
/// Keeps this object and its children alive across scene loads.
/// </summary>
public class BePersistant : MonoBehaviour 
{
	// Use this for initialization
	void Awake()
	{
		GameObject.DontDestroyOnLoad(this.gameObject);
	}
}
