/*
 * Holds a 128-bit flag set backed by four uints, a recursive renderer switch, and a pair of
 * methods that store a BitArray in PlayerPrefs as numbered ints and read it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

// performs bitwise operations on an arrays of uints:
[System.Serializable]
public class uint128
{
	public uint[] value_array = new uint[4];

	public void set_index(int index, bool on_off)
	{
		// Bit index 70 lands in word 70 / 32 = 2 at bit 70 - 64 = 6; an index of 128 or more runs
		// past the four-word array and throws.
		int array_index = index / 32;
		int val_index = (index - (array_index * 32));

        if (on_off) value_array[array_index] |= 1u << (val_index & 31);
        else value_array[array_index] &= ~(1u << (val_index & 31));
	}

	public bool get_index(int index)
	{
		int array_index = index / 32;
		int val_index = (index - (array_index * 32));

        return ((value_array[array_index] & (1u << val_index)) != 0);
	}
}

public class UnityHelper : MonoBehaviour 
{
    public static void set_renderer_recursively(Transform parent, bool active_state)
    {
        if (!parent) { return; }
        
        foreach(Transform child in parent)
        {
            // Children are handled before their parent, depth first; a null parent ends that
            // branch.
            set_renderer_recursively(child, active_state);
        }
        
        if (parent.renderer) { parent.renderer.enabled = active_state; }
    }

    public static void save_bitarray_with_prefix(string prefix, System.Collections.BitArray bitarray_to_save)
    {
        if (null == bitarray_to_save) { return; }
        if (null == prefix) { return; }

        // Each int holds 32 bits, so 40 bits need 2 ints, stored under the keys prefix + "0" and
        // prefix + "1"; an empty BitArray saves nothing.
        int num_ints_needed = Mathf.CeilToInt((float)bitarray_to_save.Count / 32f);
        if (num_ints_needed > 0)
        {
            int[] bitarray_as_array = new int[num_ints_needed];
            bitarray_to_save.CopyTo(bitarray_as_array, 0);
            for (int i = 0; i < bitarray_as_array.Length; i++)
            {
                PlayerPrefs.SetInt(prefix + i, bitarray_as_array[i]);
            }
        }
    }

    public static System.Collections.BitArray load_bitarray_with_prefix(string prefix, int num_bits_to_load, 
        bool default_value)
    {
        if (null == prefix) { return null; }

        int num_ints_needed = Mathf.CeilToInt((float)num_bits_to_load / 32f);
        if (num_ints_needed > 0)
        {
            int[] loaded_bitarray_as_array = new int[num_ints_needed];            
            for (int i = 0; i < loaded_bitarray_as_array.Length; i++)
            {
                // A missing key defaults to -1, with all bits set, or to 0, with all bits clear,
                // depending on default_value.
                loaded_bitarray_as_array[i] = 
                    PlayerPrefs.GetInt(prefix + i, (default_value == true) ? -1 : 0);
            }
            System.Collections.BitArray loaded_bitarray = 
                new System.Collections.BitArray(loaded_bitarray_as_array);
            // The BitArray built from the ints holds a multiple of 32 bits, so it is cut back to
            // the requested length.
            loaded_bitarray.Length = num_bits_to_load;
            return loaded_bitarray;
        }
        return null;
    }
}
