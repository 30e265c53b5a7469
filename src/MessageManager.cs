/*
 * Runs a scene-wide message line through one static instance. Callers anywhere use
 * display_message_static, which turns a message type into its text, fills in the optional
 * parameter and adds the result to the queue. Update works as a small state machine: it shows the
 * message at the front until its timer runs out, blanks the text, then moves on to the next one.
 * getMessageCounter lets other code wait until the queue and the screen are both clear.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows short messages one after another on a TextMesh. Messages queue up in the order sent, and
/// each stays up for m_display_time seconds. It runs itself from its own Update.
/// </summary>
public class MessageManager : MonoBehaviour
{
	public enum MessageTypes
	{
		MSG_EXTRA_COINS,
		MSG_EXTRA_GRABS,
		MSG_EXTRA_XP,
		MSG_BONUS_MANA,
		MSG_MANA_MAX_INCREASE,
		MSG_BONUS_STRONG_GRIP_POWER_USED,
		MSG_BONUS_FLICK_POWER_USED,
		MSG_BONUS_PHASE_OUT_POWER_USED,
		MSG_COIN_SHOWER,
		MSG_BONUS_LASER_POWER_USED,
		MSG_BONUS_MAGNET_CLAW_POWER_USED,
		MSG_GEM_COLLECTED,
		MSG_FAST_CLAW,
		MSG_X2_COINS_XP,
		MSG_COLLECTION_BONUS,
		MSG_NEW_MISSION_INTERRUPTED,
		MSG_OUT_OF_GRABS,
		MSG_PUZZLE_SCREEN_COMPLETE,
		MSG_PUZZLE_PIECE_COLLECTED,
	}

	[SerializeField] private TextMesh m_message_text = null;
	[SerializeField] private float m_display_time = 2.0f;

	private Queue<string> m_queued_messages = new Queue<string>();
	private bool m_showing_message = false;
	private float m_display_timer = 0.0f;

	/// <summary>
	/// Only the first MessageManager to wake is used by the static calls; any later one logs an
	/// error, and its queue is never filled.
	/// </summary>
	private static MessageManager s_instance = null;

	public void Awake()
	{
		// Unity's bool test treats a destroyed instance as missing, so a new MessageManager can
		// take over after the old one is gone.
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one MessageManager in scene");
		}
	}

	public static MessageManager get_instance()
	{
		return s_instance;
	}

	public static void display_message_static(MessageManager.MessageTypes type)
	{
		display_message_static(type, null);
	}

	/// <summary>
	/// param replaces "%s0" in the message's text; without one, "%s0" is dropped.
	/// </summary>
	public static void display_message_static(MessageManager.MessageTypes type, string param)
	{
		if(!s_instance)
		{
			Debug.LogWarning("No MessageManager in scene for message " + type);
			return;
		}
		// Texts without "%s0" pass through unchanged; for example, MSG_EXTRA_COINS with "50"
		// queues "+50 Coins".
		s_instance.m_queued_messages.Enqueue(get_message_text(type).Replace("%s0", param == null ? string.Empty : param));
	}

	/// <summary>
	/// The messages queued plus the one on screen, so 0 means every message has finished showing.
	/// </summary>
	public int getMessageCounter()
	{
		return m_queued_messages.Count + (m_showing_message ? 1 : 0);
	}

	void Update()
	{
		if(m_showing_message)
		{
			// Counts down the message on screen; with the default 2 seconds, it stays up for about
			// 2 seconds of frames.
			m_display_timer -= Time.deltaTime;
			if(m_display_timer > 0.0f)
			{
				return;
			}
			m_showing_message = false;
			// The text is blanked before the queue is checked, so a waiting message replaces it in
			// the same frame with no gap.
			set_text(string.Empty);
		}

		if(m_queued_messages.Count > 0)
		{
			set_text(m_queued_messages.Dequeue());
			m_showing_message = true;
			m_display_timer = m_display_time;
		}
	}

	private void set_text(string text)
	{
		if(m_message_text)
		{
			m_message_text.text = text;
		}
	}

	private static string get_message_text(MessageManager.MessageTypes type)
	{
		switch(type)
		{
		case MessageTypes.MSG_EXTRA_COINS: return "+%s0 Coins";
		case MessageTypes.MSG_EXTRA_GRABS: return "+%s0 Claws";
		case MessageTypes.MSG_EXTRA_XP: return "+%s0 XP";
		case MessageTypes.MSG_BONUS_MANA: return "+ Mana!";
		case MessageTypes.MSG_MANA_MAX_INCREASE: return "Max Mana Up!";
		case MessageTypes.MSG_BONUS_STRONG_GRIP_POWER_USED: return "Iron Grip Activated!";
		case MessageTypes.MSG_BONUS_FLICK_POWER_USED: return "Tap a prize to pick it!";
		case MessageTypes.MSG_BONUS_PHASE_OUT_POWER_USED: return "Wow-ing, that was some Phase Out!";
		case MessageTypes.MSG_COIN_SHOWER: return "Coin Shower!";
		case MessageTypes.MSG_BONUS_LASER_POWER_USED: return "Lighting up a Laser";
		case MessageTypes.MSG_BONUS_MAGNET_CLAW_POWER_USED: return "Magnet Vision Activated!";
		case MessageTypes.MSG_GEM_COLLECTED: return "Gem Collected!";
		case MessageTypes.MSG_FAST_CLAW: return "Fast Claw!";
		case MessageTypes.MSG_X2_COINS_XP: return "x2 Coins, x2 XP!";
		case MessageTypes.MSG_COLLECTION_BONUS: return "Prize Line Collected!";
		case MessageTypes.MSG_NEW_MISSION_INTERRUPTED: return "New Mission!";
		case MessageTypes.MSG_OUT_OF_GRABS: return "Out of Claws!";
		case MessageTypes.MSG_PUZZLE_SCREEN_COMPLETE: return "Puzzle Complete!";
		case MessageTypes.MSG_PUZZLE_PIECE_COLLECTED: return "Puzzle Pieces Collected: %s0";
		}
		// A type with no case gives an empty string, which still takes a full display slot once
		// queued.
		return string.Empty;
	}
}
