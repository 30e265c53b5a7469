/*
 * Fixed-amount store entry points, each forwarding its count to one of two helpers: grabs go to
 * the Player singleton's consumable counter, mana to the BonusManager singleton, and a missing
 * singleton turns the call into a no-op.
 */
using UnityEngine;

public class PrizeClawStoreHookups : MonoBehaviour
{
	public void give_4_grabs()
	{
		give_grabs(4);
	}
	public void give_15_grabs()
	{
		give_grabs(15);
	}
	public void give_35_grabs()
	{
		give_grabs(35);
	}
	public void give_70_grabs()
	{
		give_grabs(70);
	}
	private void give_grabs(int amount)
	{
		Player player = Player.get_instance();
		if(player)
		{
			player.increment_current_consumable(amount, false);
		}
	}
	public void give_25_mana()
	{
		give_mana(25);
	}
	public void give_50_mana()
	{
		give_mana(50);
	}
	public void give_75_mana()
	{
		give_mana(75);
	}
	public void give_100_mana()
	{
		give_mana(100);
	}
	private void give_mana(int amount)
	{
		BonusManager bonus_manager = BonusManager.get_instance();
		if(bonus_manager)
		{
			bonus_manager.increment_mana(amount);
		}
	}
}
