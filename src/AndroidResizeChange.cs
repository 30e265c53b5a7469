/*
 * Stores one change set in the inspector: its kind, a vector of values and a start delay in
 * seconds. Each is read back through a getter.
 */
using UnityEngine;

public class AndroidResizeChange : MonoBehaviour {
	public enum ChangeType {
		LocalPosition,
		LocalScale,
		CameraTransitionPoints
	}
	
	[SerializeField]
	private ChangeType m_change_type;
	[SerializeField]
	private Vector3 m_change_values;
	[SerializeField]
	private float m_start_later_seconds;
	
	public ChangeType get_change_type() {
		return m_change_type;	
	}
	
	public Vector3 get_change_values() {
		return m_change_values;	
	}
	
	public float get_start_later() {
		return m_start_later_seconds;	
	}
}
