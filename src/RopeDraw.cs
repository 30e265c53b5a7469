/*
 * Draws a rope as a LineRenderer polyline through a chain of physics bodies. init walks the
 * CharacterJoint links from the first joint, records each transform in chain order and sizes the
 * renderer to match. update then copies their current positions into the vertices each time it is
 * called. add_node and subtract_node grow or shrink the drawn chain by one point at the end. init
 * must run first, since it is the only place the renderer is fetched.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class RopeDraw : MonoBehaviour {

	[SerializeField]
	private Transform m_first_joint;

	[SerializeField]
	private Rigidbody fourth_joint;

	private LineRenderer m_line_renderer;
	private LinkedList<Transform> m_rope_node_transforms = new LinkedList<Transform>();

	public void init() {
		m_line_renderer = GetComponent<LineRenderer>();

		if( m_first_joint ) {
			m_rope_node_transforms.AddLast(m_first_joint.transform);

			CharacterJoint character_joint = m_first_joint.GetComponent<CharacterJoint>();
			// The walk stops at the first joint with no connected body, or at a body with no
			// CharacterJoint. A chain of three joints gives three vertices.
			while(character_joint) {
				Rigidbody connected_body = character_joint.connectedBody;
				if(connected_body) {
					m_rope_node_transforms.AddLast(connected_body.transform);
					character_joint = connected_body.GetComponent<CharacterJoint>();
				}
				else {
					break;
				}
			}	

			m_line_renderer.SetVertexCount(m_rope_node_transforms.Count);
		}
	}
	
	public void update () {
		if(m_rope_node_transforms != null) {
			int node_counter = 0;
			foreach(Transform rope_node_transform in m_rope_node_transforms) {
				m_line_renderer.SetPosition(node_counter, rope_node_transform.position);
				node_counter++;		
			}	
		}
	}

	public void set_rope_enabled(bool enabled) {
		m_line_renderer.enabled = enabled;
	}

	public void add_node() {
		if( !fourth_joint ) {
			Debug.LogWarning("MISSING FOURTH JOINT!!!!");
			return;
		}

		if( m_first_joint ) {
			m_rope_node_transforms.AddLast(fourth_joint.transform);
			m_line_renderer.SetVertexCount(m_rope_node_transforms.Count);
		}		
	}

	public void subtract_node() {
		if( !fourth_joint ) {
			Debug.LogWarning("MISSING FOURTH JOINT!!!!");
			return;
		}

		if( m_first_joint ) {
			// The list must not be empty here. RemoveLast drops whatever transform is last, not
			// only the fourth joint.
			m_rope_node_transforms.RemoveLast();
			m_line_renderer.SetVertexCount(m_rope_node_transforms.Count);
		}		
	}
}
