/*
 * Reads the toggle button's state name, sets its toggle state to 1 for "On" or 0 otherwise, and
 * shows or hides all puzzle pieces to match.
 */
using UnityEngine;

public class PuzzlePiecesToggleButtonBehavior : MonoBehaviour
{
	private void TogglePuzzlePieces()
	{
		string state_name = string.Empty;
		UIStateToggleBtn toggle_button = gameObject.GetComponent<UIStateToggleBtn>();
		if (toggle_button) { state_name = toggle_button.StateName; }

		PuzzleManager puzzle_man = PuzzleManager.get_instance();
		if (!puzzle_man)
		{
			Debug.Log("No puzzle manager exists.");
			return;
		}

		if (state_name == "On")
			toggle_button.SetToggleState(1);
		else if (toggle_button)
			toggle_button.SetToggleState(0);

		puzzle_man.toggle_all_puzzle_pieces(state_name == "On");
	}
}
