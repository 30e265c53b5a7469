using System;
using UnityEngine;

/// <summary>
/// Daily Bonus is the same as a Bonus Item, however its value is determined by
/// what day the player logs in.  Once they login once it can not be logged in
/// during the rest of the day.
/// </summary>
[System.Serializable()]
public class DailyBonusItem
{
    [SerializeField] private int m_amount = 0;
    [SerializeField] private DailyBonusManager.DailyBonusType m_bonus_type;

    public int get_amount()
    {
        return m_amount;
    }

    public DailyBonusManager.DailyBonusType get_bonus_type()
    {
        return m_bonus_type;
    }
}
