// Stand-in for the EZ GUI / SpriteManager 2 UI kit: UIPanelManager (switches between its panels), UIPanelBase, UIPanel, MENU_DIRECTION.
using System.Collections.Generic;
using UnityEngine;

public enum MENU_DIRECTION { Forwards }

public class UIPanelBase : MonoBehaviour
{
}

public class UIPanel : UIPanelBase
{
}

public class UIPanelManager : MonoBehaviour
{
	// The panel that is current at start-up (none if null); set by the scene.
	public UIPanelBase initialPanel;

	protected UIPanelBase curPanel;
	private bool m_started;
	private List<UIPanelBase> m_history = new List<UIPanelBase>(); // brought-in panels, the current one last

	public UIPanelBase CurrentPanel { get { start_up(); return curPanel; } }

	// Taken on first use rather than in Awake or Start, which subclasses may hide.
	private void start_up()
	{
		if (m_started)
			return;
		m_started = true;
		curPanel = initialPanel;
		if (initialPanel)
			m_history.Add(initialPanel);
	}

	// A panel under this manager (inactive ones included), by name.
	private UIPanelBase find_panel(string panelName)
	{
		foreach (UIPanelBase p in GetComponentsInChildren<UIPanelBase>(true))
			if (p.name == panelName)
				return p;
		return null;
	}

	private void show(UIPanelBase panel)
	{
		if (curPanel && curPanel != panel)
			curPanel.gameObject.SetActiveRecursively(false);
		curPanel = panel;
		panel.gameObject.SetActiveRecursively(true);
	}

	public void BringIn(string panelName)
	{
		UIPanelBase panel = find_panel(panelName);
		if (!panel)
		{
			Debug.LogWarning(name + ": no panel named " + panelName);
			return;
		}
		BringIn(panel, MENU_DIRECTION.Forwards);
	}

	public void BringIn(UIPanelBase panel)
	{
		BringIn(panel, MENU_DIRECTION.Forwards);
	}

	public virtual void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		start_up();
		show(panel);
		if (m_history.Count == 0 || m_history[m_history.Count - 1] != panel)
			m_history.Add(panel);
	}

	// The next panel under this manager after the current one; does nothing after the last.
	public virtual bool MoveForward()
	{
		start_up();
		UIPanelBase[] panels = GetComponentsInChildren<UIPanelBase>(true);
		int next = System.Array.IndexOf(panels, curPanel) + 1;
		if (next >= panels.Length)
			return false;
		show(panels[next]);
		m_history.Add(panels[next]);
		return true;
	}

	// Back to the panel brought in before the current one; does nothing without one.
	public virtual bool MoveBack()
	{
		start_up();
		if (m_history.Count < 2)
			return false;
		m_history.RemoveAt(m_history.Count - 1);
		show(m_history[m_history.Count - 1]);
		return true;
	}

	public virtual void Dismiss()
	{
		start_up();
		if (curPanel)
			curPanel.gameObject.SetActiveRecursively(false);
		curPanel = null;
		m_history.Clear();
	}

	public void DismissImmediate()
	{
		Dismiss();
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayerRecursively(child.gameObject, layer);
	}
}
