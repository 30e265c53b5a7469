/*
 * Static numeric helpers: range tests, ratios, time conversions, English ordinal suffixes, random
 * permutations, rectangle and circle overlap tests, angle wrapping and single-bit access in a
 * uint. Each method works only on its arguments, except the permutation methods, which share one
 * System.Random.
 */
using UnityEngine;
using System.Collections.Generic;

public class MathHelper : MonoBehaviour
{
    private const float SECONDS_PER_MINUTE = 60.0f;
    
    private const float SECONDS_PER_HOUR = 3600.0f;
    
    private static System.Random m_random_generator = new System.Random();
    
    /// <summary>
    /// Half-open range: true for min_var &lt;= index &lt; max_var, so within(5, 0, 5) is false.
    /// </summary>
    public static bool within(int index, int min_var, int max_var)
    {
        bool ret = false;
        if(index >= min_var && index < max_var)
        {
            ret = true;
        }
        
        return ret;
    }

    public static bool within(float index, float min_var, float max_var)
    {
        bool ret = false;
        if(index >= min_var && index < max_var)
        {
            ret = true;
        }
        
        return ret;
    }    
    
    public static bool within_inclusive(int index, int min_var, int max_var)
    {
        bool ret = false;
        if(index >= min_var && index <= max_var)
        {
            ret = true;
        }
        
        return ret;
    }
   
    /// <summary>
    /// Returns a fraction, not a percentage: 25 of 200 gives 0.125, and a maximum of zero or below
    /// gives 0 instead of dividing.
    /// </summary>
    public static float compute_percent(float current_value, float current_max)
    {
        float ret = 0.0f;
        if(current_max > 0.0f)
        { ret = current_value/current_max; }
        return ret;
    }

    public static float hours_to_seconds(float hours)
    {
        return (hours * SECONDS_PER_HOUR);
    }

    public static float minutes_to_seconds(float minutes)
    { return (minutes * SECONDS_PER_MINUTE); }

    public static string make_ordinal(int val)
    {
        int str_suffix = val;
        // Values up to 20 keep their full value, so 11, 12 and 13 match no case and get "th";
        // above 20 only the last digit counts, so 22 gives "22nd".
        if(val > 20) { str_suffix = val % 10; }
        
        switch(str_suffix)
	    {
        case 1:
            return (val + "st");
        case 2:
            return (val + "nd");
        case 3:
            return (val + "rd");
	    }
        return (val + "th");
    }

    /*
     * Randomly generate a permutation of the numbers from 
     * 0 - size - 1.
     * Each value will appear only once in this permutation
     * So perm_list[i] != perm_list[j] unless i == j
     * */
    public static int[] generate_random_permutation(int size)
    {
        List<int> int_array = new List<int>();
        for(int i = 0; i < size; i++)
        { int_array.Add(i); }
        
        return generate_random_permutation(ref int_array);
    }

    /*
     * Randomly generate a permutation of the given array
     * Each value will appear only once in this permutation
     * So perm_list[i] != perm_list[j] unless i == j
     * */
    public static int[] generate_random_permutation(ref List<int> int_array)
    {
        if(int_array.Count <= 0)
        {
            print("generate_random_permutation called with an array of Length 0");
            return null;
        }        
        
        int[] perm = new int[int_array.Count];
        for(int i = 0; i < perm.Length; i++)
        {
            int rand_index = m_random_generator.Next(0, int_array.Count);
            
            perm[i] = int_array[rand_index];
            int_array.RemoveAt(rand_index);
        }
        
        return perm;
    }
	
    /// <summary>
    /// Rect x and y are the minimum corner, so each side is the gap between centres, A.x +
    /// A.width/2 minus B.x + B.width/2, compared with the summed half sizes. The comparison is
    /// strict, so rectangles that only touch edges do not intersect.
    /// </summary>
    public static bool aabb_intersection(Rect A, Rect B)
    {
        float[] A_size = { A.width / 2.0f, A.height / 2.0f };
        float[] B_size = { B.width / 2.0f, B.height / 2.0f };
    
        return (System.Math.Abs((A.x - B.x) + (A_size[0] - B_size[0])) < (A_size[0] + B_size[0])
            && System.Math.Abs((A.y - B.y) + (A_size[1] - B_size[1])) < (A_size[1] + B_size[1]));
    }


    public static float convert_360_degrees_to_180_degrees(float in_angle)
    {
	    // C# % keeps the sign of the input; for 0 to 360 the result lies from -180 up to but not
	    // including 180, so 270 becomes -90.
	    float temp = in_angle % 360;
	    return (temp < 180) ? temp : temp - 360;
    }
	
    public static bool is_point_in_circle(float x1, float y1, float x2, float y2, float r)
    {
        float dx = x1 - x2;
        float dy = y1 - y2;
        return ((dx * dx) + (dy * dy)) < r * r;
    }

    public static uint bitwise_value_set(uint value, int index, bool on_off)
    {
        // index & 31 wraps the bit position, so index 33 sets bit 1.
        if (on_off) value |= 1u << (index & 31);
        else value &= ~(1u << (index & 31));
        return value;
    }

    public static bool bitwise_value_get(uint value, int index)
    {
        // C# also uses only the low five bits of a shift count on a uint, so this reads the same
        // bit the setter writes.
        return ((value & (1u << index)) != 0);
    }
}
