/*
 * Sorts the running device into a low, medium or high category once in Awake and exposes it
 * through a single static instance. On a recognised iPhone generation the first matching
 * serialized mapping decides, with m_treat_unknown_as used when none matches; otherwise screen
 * height alone decides.
 */
using UnityEngine;

public class ScalabilityManager : MonoBehaviour 
{
    public enum DeviceCategories
    {
        DEVICE_LOW = 0,
        DEVICE_MEDIUM = 1,
        DEVICE_HIGH = 2,
    };

    [SerializeField] private DeviceCategories m_treat_unknown_as = DeviceCategories.DEVICE_HIGH;

    [SerializeField] private DeviceMappings[] m_device_mappings = new DeviceMappings[1];
    
    private DeviceCategories m_current_device_category;

    private static ScalabilityManager s_instance = null;

    // Use this for initialization
    public void Awake()
    {
        // A second manager logs an error but still works out its own category, while get_instance
        // keeps returning the first.
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one ScalabilityManager in scene");
        }
		iPhoneGeneration iphone_gen = iPhoneSettings.generation;
		if(iphone_gen != iPhoneGeneration.Unknown)
		{
			foreach(DeviceMappings mapping in m_device_mappings)
	        {
				if(mapping.device_is_iphone && mapping.iphone_gen == iphone_gen)
	            {
	                m_current_device_category = mapping.device_category;
	                return;
	            }            
	        }            
	        m_current_device_category = m_treat_unknown_as;
	        return;
	    }        
        // Screens below 800 pixels high are low and all others high; medium is only reachable
        // through a mapping.
        if (Screen.height < 800)
        {
            m_current_device_category = DeviceCategories.DEVICE_LOW;
        }
        else
        {
            m_current_device_category = DeviceCategories.DEVICE_HIGH;
        }    
        return;	   
	}
    
    public static ScalabilityManager get_instance()
    {
        return s_instance;
    }
    
    public DeviceCategories get_current_device_category()
    {
        return m_current_device_category;
    }
    
    public static DeviceCategories get_current_device_category_static()
    {
        // Falls back to low when no manager has woken yet.
        if(s_instance) { return s_instance.get_current_device_category(); }
        
        return DeviceCategories.DEVICE_LOW;
    }

    [System.Serializable]
    private class DeviceMappings
    {
        public bool device_is_iphone = true;
        
        public iPhoneGeneration iphone_gen;
        
        public DeviceCategories device_category;
    }
}
