/*
 * Applies this object's per-category settings from the ScalabilityManager: whether it may be
 * active, how much its particle emission is scaled and whether its animation plays. Start picks
 * the first entry matching the current category; with no match the object falls back to
 * m_enable_by_default and a scaling factor of 1. When the object is not allowed, Start and
 * OnEnable switch it off and each activate method does nothing, so other code cannot bring it back
 * through them.
 */
using UnityEngine;

public class ScalabilitySettings : MonoBehaviour 
{
    [SerializeField] private bool m_enable_by_default = true;

    [SerializeField] private bool m_affect_children_also = true;

    [SerializeField] private ScalabilityItem[] m_device_settings = new ScalabilityItem[1];

    private ScalabilityItem m_current_device_setting;

    private float m_max_particles;
    private float m_min_particles;
    private bool m_particles_scaled = false;

    private void Start() 
    {
        // The manager's Awake must already have run, because get_instance is used without a null
        // check.
        ScalabilityManager.DeviceCategories device_category = ScalabilityManager.get_instance().get_current_device_category();
        foreach(ScalabilityItem item in m_device_settings)
        {
            if(item.device_type == device_category)
            {
                m_current_device_setting = item;
                break;
            }
        }

        // Start carries on after switching the object off, so emitter scaling and the animation
        // setting still take effect.
        if (!get_object_enabled())
        {
            if (gameObject.active)
            {
                if (m_affect_children_also)
                {
                    gameObject.SetActiveRecursively(false);
                }
                else
                {
                    gameObject.active = false;
                }
            }
        }

        ParticleEmitter particle_emitter = gameObject.GetComponent<ParticleEmitter>();
        if (particle_emitter)
        {
            // Scaling happens once, here: a minEmission of 10 with factor 0.5 becomes 5, and the
            // scaled values are kept for activate_particle_system to reapply.
            m_min_particles = particle_emitter.minEmission * get_scaling_factor();
            m_max_particles = particle_emitter.maxEmission * get_scaling_factor();
            particle_emitter.minEmission = m_min_particles;
            particle_emitter.maxEmission = m_max_particles;
            m_particles_scaled = true;
        }

        // Without a matching entry the animation is left as it is.
        if(m_current_device_setting != null && m_current_device_setting.plays_animation == false)
        {
            Animation particle_animation = gameObject.GetComponent<Animation>();
            if (particle_animation)
            { particle_animation.enabled = false; }
        }
    }
	
	public bool get_object_enabled()
	{
        if (m_current_device_setting != null) return m_current_device_setting.enabled;
        return m_enable_by_default;
	}

    public float get_scaling_factor()
    {
        if (m_current_device_setting != null) return m_current_device_setting.scaling_factor;
        return 1.0f;
    }

    public void activate_particle_system()
    { activate_particle_system(true); }

    public void activate_particle_system(bool on_off)
    {
        // Does nothing when the object is not allowed on this device, even when switching emission
        // off.
        if (get_object_enabled() == false) { return; }

        ParticleEmitter particle_emitter = gameObject.GetComponent<ParticleEmitter>();
        if (!particle_emitter)
        {
            Debug.LogError("No particle emitter on object " + gameObject.name);
            return;
        }
        // Before Start has scaled them the emitter keeps its own values, which Start then scales.
        if (m_particles_scaled)
        {
            particle_emitter.minEmission = m_min_particles;
            particle_emitter.maxEmission = m_max_particles;
        }
        particle_emitter.emit = on_off;            
    }
	
	public void activate_object()
    {
        if (get_object_enabled() == false) { return; }

        gameObject.active = true;
    }
	
	public void activate_recursive()
    {
        if (get_object_enabled() == false) { return; }

        gameObject.SetActiveRecursively(true);
    }
    
    public void activate_renderer()
    {
        if (get_object_enabled() == false) { return; }

        Renderer renderer = gameObject.renderer;
        if(renderer)
        {
            renderer.enabled = true;
        }
    }
	
	/// <summary>
	/// Turns the object back off whenever it is enabled while not allowed, so plain activation
	/// elsewhere cannot show it.
	/// </summary>
	public void OnEnable ()
	{
		if(get_object_enabled() == false)
		{	
			if(m_affect_children_also)
			{
				this.gameObject.SetActiveRecursively(false);
			}
			else
			{
				this.gameObject.active = false;
			}
		}
	}
    [System.Serializable]
    private class ScalabilityItem
    {
        public ScalabilityManager.DeviceCategories device_type;

        public bool enabled = true;
        public float scaling_factor = 1.0f;
        public bool plays_animation = true;
    }
}
