/*
 * Keeps a game object switched off: when flagged to stay disabled forever it turns itself off in
 * Start. Whenever the stay_disabled flag is set, OnEnable turns it off again as soon as anything
 * re-activates it, with or without its children.
 */
using UnityEngine;

public class ForceDeactivate : MonoBehaviour 
{
	[SerializeField] private bool m_affect_children = true;
	[SerializeField] private bool m_stay_disabled_forever = false;
	
	private bool m_stay_disabled = false;
	
	// Use this for initialization
	public void Start () 
	{
		if(m_stay_disabled_forever)
		{
			m_stay_disabled = true;
			
			if(m_affect_children)
			{
				this.gameObject.SetActiveRecursively(false);
			}
			else
			{
				this.gameObject.active = false;
			}
		}
	}
	
	public bool stay_disabled
	{
		get{return m_stay_disabled;}
		set{m_stay_disabled = value;}
	}
	
	public void OnEnable ()
	{
		if(m_stay_disabled)
		{
			if(m_affect_children)
			{
				this.gameObject.SetActiveRecursively(false);
			}
			else
			{
				this.gameObject.active = false;
			}
		}
	}
}
