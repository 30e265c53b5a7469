using UnityEngine;

/// <summary>
/// This class manages the daily bonus for all games that use the intergalactic bonus systems.
/// </summary>
public class DailyBonusManager : MonoBehaviour 
{
	/// <summary>
	/// The stored values matter because this enum is compared against get_bonus_type() on saved
	/// reward items.
	/// </summary>
	public enum DailyBonusType
	{
		Coins = 0, // Give the user some coins.
		Grabs = 1, // Give the user some tokens for more play.
		Experience = 2, // Give the user some XP to level up.
	}
	
	// OPTIONAL list of assets (pref'ed to assign this all via inspector)
	[SerializeField] 
	private GameObject m_daily_bonus_screen; // our screen for the daily bonus
	
	[SerializeField] 
	private TextMesh m_daily_bonus_text_mesh; // for telling the dude how much he got.
	
	[SerializeField] 
	private PackedSprite m_icon_coins = null; // coins sprite
	
	[SerializeField] 
	private PackedSprite m_icon_grabs = null; // tokens sprite
	
	[SerializeField] 
	private PackedSprite m_icon_xp = null; // XP sprite
	
	[SerializeField]
	private DailyBonusItem [] m_daily_bonus_items = null; // the items we can give.
	
	private DailyBonusItem m_rewarded_item = null; // the item our user got today.
	
	/// <summary>
	/// Inits this with the current number of daily bonuses the user has had.
	/// </summary>
	public void init(int day_in_a_row)
	{
		// Get the reward list valid for range of the day (e.g. Just gaev you stars for the 
		// first day, but lots of other stuff if they keep playing every day.)
		if(m_daily_bonus_items != null && MathHelper.within(day_in_a_row - 1, 0, m_daily_bonus_items.Length))
		{
			// We choose an index the + 1 is because the daily_bonus_streak value does not consider
			// index 0 of our daily_bonus_items array. (e.g. Yesterday was our first day, is -> 1 = 1 and
			// so on.
			m_rewarded_item = m_daily_bonus_items[day_in_a_row -1];
		}
		
		// Make sure the daily bonus if OFF...
		hide_daily_bonus_manager();
		
		// All three icons start hidden so that give_daily_bonus shows only the one matching
		// today's reward type.
		if(m_icon_coins)
		{
			m_icon_coins.renderer.enabled = false;
		}
		
		if(m_icon_grabs)
		{
			m_icon_grabs.renderer.enabled = false;
		}
		
		if(m_icon_xp)
		{
			m_icon_xp.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// To preview the item on screen.
	/// </summary>
	/// <returns></returns>
	public DailyBonusItem get_daily_bonus_item()
	{
		return m_rewarded_item;
	}
	
	/// <summary>
	/// Gives the daily bonus based on our daily bonus items to our dude.
	/// </summary>
	public void give_daily_bonus(bool machine_two_unlocked)
	{
		// Stays null when init got a streak outside the item list, and in that case neither the
		// screen nor the payout happens.
		if(m_rewarded_item != null)
		{
			// When either screen object is missing, the reward is still paid below and only the
			// display is skipped.
			if(m_daily_bonus_screen != null && m_daily_bonus_text_mesh != null)
			{
				// Initialize the daily bonus screen:
				m_daily_bonus_text_mesh.text = "x " + m_rewarded_item.get_amount();
				
				// Show the coin item or star item.
				switch(m_rewarded_item.get_bonus_type())
				{
					case DailyBonusType.Coins:
					{
						if(m_icon_coins)
						{
							m_icon_coins.renderer.enabled = true;
						}
						
						break;
					}
					case DailyBonusType.Grabs:
					{	
						if(m_icon_grabs)
						{
							m_icon_grabs.renderer.enabled = true;
						}
						
						break;
					}
					case DailyBonusType.Experience:
					{
						if(m_icon_xp)
						{	
							m_icon_xp.renderer.enabled = true;
						}
						
						break;
					}
				}

				// Show the daily bonus screen.
				m_daily_bonus_screen.SetActiveRecursively(true);				
			}
			
			switch(m_rewarded_item.get_bonus_type())
			{
				case DailyBonusType.Coins:
				{
					// Coins go into one shared balance, not a per-scene one, so the machine-two
					// flag has no effect on this branch.
					int old_coin_amount = PlayerPrefs.GetInt(
						"Player::bonus_currency", 0);
					PlayerPrefs.SetInt(
						"Player::bonus_currency", (old_coin_amount + m_rewarded_item.get_amount()));
					
					break;
				}
				case DailyBonusType.Grabs:
				{
					// Scene 0 is always visited; scene 1 only when machine two is unlocked. Each
					// visited scene gets the full amount, not a split.
					for(int i = 0; i < (machine_two_unlocked ? 2 : 1); ++i)
					{
						int old_consumables = PlayerPrefs.GetInt(
							"scene" + i + "::curr_consumables", 
							-1); // That way we can't not have this set.

						// The -1 default marks a scene whose count was never saved, so a locked
						// machine gets no tokens. The amount is added without checking any cap.
						if(old_consumables < 0)
						{
							continue; // Early out since it means they don't have this machine unlocked.
						}
						
						PlayerPrefs.SetInt(
							"scene" + i + "::curr_consumables", 
							(old_consumables + (m_rewarded_item.get_amount())));
					}
					break;
				}
				case DailyBonusType.Experience:
				{
					for(int i = 0; i < (machine_two_unlocked ? 2 : 1); ++i)
					{
						int old_xp = PlayerPrefs.GetInt(
							"scene" + i + "::bonus_xp", 0);
						
						// Only a scene with a negative stored XP is skipped; zero or unset XP
						// takes the amount, which the machine pays out on its next load.
						if(old_xp < 0)
							continue;
						
						PlayerPrefs.SetInt(
							"scene" + i + "::bonus_xp", 
							(old_xp + m_rewarded_item.get_amount()));
					}
				
					break;
				}
			}
		}
	}

	public void hide_daily_bonus_manager()
	{
		if(m_daily_bonus_screen != null)
		{
			m_daily_bonus_screen.SetActiveRecursively(false);
		}
	}
}
