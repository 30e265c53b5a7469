/*
 * Time-span and timestamp helpers built on System.DateTime. Timestamps are kept in TimeStruct as
 * the two 32-bit halves of DateTime.ToBinary, and each reader reassembles the 64-bit value before
 * calling FromBinary. Every difference is new minus old in whole seconds, truncated toward zero,
 * so an old time later than the new one gives a negative result.
 */
using UnityEngine;
using System;

public class TimeHelper : MonoBehaviour
{
    public class TimeStruct
    {
        public int top_half;
        public int bottom_half;

        public void copy(TimeStruct other)
        {
            top_half = other.top_half;
            bottom_half = other.bottom_half;
        }
    }

	public static int get_time_difference_in_seconds(int old_year, int old_month, int old_day, int old_hour, 
		int old_minutes, int old_seconds,
		int new_year, int new_month, int new_day, int new_hour,
		int new_minutes, int new_seconds)
	{			
		// The DateTime constructor throws ArgumentOutOfRangeException for fields outside a valid
		// date, such as month 13.
		DateTime oldDate = new DateTime(old_year, old_month, old_day, old_hour, old_minutes, old_seconds);
		DateTime newDate = new DateTime(new_year, new_month, new_day, new_hour, new_minutes, new_seconds);
		return (int)System.Math.Truncate((newDate-oldDate).TotalSeconds);
	}
	
	public static int get_time_difference_in_seconds(int year, int month, int day, int hour, 
        int minutes, int seconds)
	{	
		DateTime oldDate = new DateTime(year, month, day, hour, minutes, seconds);
		DateTime newDate = DateTime.Now;
		return (int)System.Math.Truncate((newDate-oldDate).TotalSeconds);
	}
	
    public static int get_time_difference_in_seconds(TimeStruct binary_time)
    {	
        // Casting the low half to uint stops its sign from being extended: a bottom_half of -1
        // adds 4294967295 instead of subtracting 1.
        long binary = ((long)binary_time.top_half << 32) + (uint)binary_time.bottom_half;
        DateTime oldDate = DateTime.FromBinary(binary);
		DateTime newDate = DateTime.Now;
		return (int)System.Math.Truncate((newDate-oldDate).TotalSeconds);
    }
	
    public static int get_time_difference_in_seconds(TimeStruct binary_time, TimeStruct now_time)
    {	
        long binary = ((long)binary_time.top_half << 32) + (uint)binary_time.bottom_half;
        long now_binary = ((long)now_time.top_half << 32) + (uint)now_time.bottom_half;
        DateTime oldDate = DateTime.FromBinary(binary);
		DateTime newDate = DateTime.FromBinary(now_binary);
		return (int)System.Math.Truncate((newDate-oldDate).TotalSeconds);
    }
	
	public static TimeStruct get_current_time_struct()
	{
		DateTime now_time = DateTime.Now;
        TimeStruct time_struct = new TimeStruct();
        time_struct.top_half = (int)(now_time.ToBinary() >> 32);
        // The mask keeps only the low 32 bits; the int cast may store them as a negative number,
        // which the readers turn back with their uint cast.
        time_struct.bottom_half = (int)(now_time.ToBinary() & 0xFFFFFFFF);
        return time_struct;
	}
	
    public static DateTime get_date_time_from_time_struct(TimeStruct time)
    {
        long binary = ((long)time.top_half << 32) + (uint)time.bottom_half;
        return DateTime.FromBinary(binary);
    }
    
    public static TimeStruct get_midnight_tomorrow()
    {
        // Start of the next local day, the midnight after today.
        DateTime tomorrow = DateTime.Today.AddDays(1);
        TimeStruct time = new TimeStruct();
        time.top_half = (int)(tomorrow.ToBinary() >> 32);
        time.bottom_half = (int)(tomorrow.ToBinary() & 0xFFFFFFFF);
        return time;
    }

    public static void print_time_struct(TimeStruct time, string name)
    {
        DateTime date = get_date_time_from_time_struct(time);
        Debug.Log(name + ": " + date.ToString());
    }
}
