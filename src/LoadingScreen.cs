using UnityEngine;

/// <summary>
/// The loading scene's script: loads the scene the menu stored under "LoadingScreen::SceneToLoad".
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	/// <summary>
	/// Loaded when no scene was stored.
	/// </summary>
	[SerializeField] private string m_default_scene = "MainScreen";

	public void Start()
	{
		Application.LoadLevelAsync(PlayerPrefs.GetString("LoadingScreen::SceneToLoad", m_default_scene));
	}
}
