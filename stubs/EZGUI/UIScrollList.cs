// Stand-in for the EZ GUI / SpriteManager 2 UI kit: UIScrollList (a vertical list scrolled 0..1) and UIListItemContainer (one item of it).
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public float itemSpacing = 1f; // local units between items, laid out downwards

	private float m_scroll_position;
	private EZInputDelegate m_input_delegate;
	private List<UIListItemContainer> m_items = new List<UIListItemContainer>();

	// 0 = start of the list, 1 = end.
	public float ScrollPosition
	{
		get { return m_scroll_position; }
		set { m_scroll_position = Mathf.Clamp01(value); }
	}

	public void ScrollListTo(float pos)
	{
		ScrollPosition = pos;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		m_input_delegate += del;
	}

	// A drag scrolls the list (dragging up by the screen's height goes from start to end); every event goes to the delegates.
	public void OnInput(POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
			ScrollPosition += ptr.inputDelta.y / Screen.height;
		if (m_input_delegate != null)
			m_input_delegate(ref ptr);
	}

	public void AddItem(UIListItemContainer item)
	{
		item.transform.parent = transform;
		item.transform.localPosition = new Vector3(0f, -itemSpacing * m_items.Count, 0f);
		m_items.Add(item);
	}
}

public class UIListItemContainer : MonoBehaviour
{
	private UIScrollList m_list;

	// Keeps the child's world pose; callers set its local pose afterwards.
	public void MakeChild(GameObject go)
	{
		go.transform.parent = transform;
	}

	public void RemoveChild(GameObject go)
	{
		if (go.transform.parent == transform)
			go.transform.parent = null;
	}

	public void SetList(UIScrollList list)
	{
		m_list = list;
	}

	// Nothing to size: no pointer is ray-cast against items here (taps go through Tap()).
	public void UpdateCollider()
	{
	}
}
