// Stand-in for the EZ GUI / SpriteManager 2 UI kit: AutoSpriteControlBase and the button controls (UIButton, UIActionBtn, UIBtnChangePanel, UIStateToggleBtn).
using UnityEngine;

public class AutoSpriteControlBase : MonoBehaviour
{
	// What a tap invokes, by name: scriptWithMethodToInvoke.Invoke(methodToInvoke, delay).
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public float delay;

	private bool m_control_is_enabled = true;
	private EZInputDelegate m_input_delegate;

	public virtual bool controlIsEnabled
	{
		get { return m_control_is_enabled; }
		set { m_control_is_enabled = value; }
	}

	public virtual void AddInputDelegate(EZInputDelegate del)
	{
		m_input_delegate += del;
	}

	public virtual void SetInputDelegate(EZInputDelegate del)
	{
		m_input_delegate = del;
	}

	// Host hook: a whole tap (press, then release on the control). The control's own change first,
	// then the input delegates with PRESS and TAP, then the invoke unless the control is disabled.
	public void Tap()
	{
		on_tap();
		send(POINTER_INFO.INPUT_EVENT.PRESS);
		send(POINTER_INFO.INPUT_EVENT.TAP);
		if (controlIsEnabled && scriptWithMethodToInvoke && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
	}

	protected virtual void on_tap()
	{
	}

	private void send(POINTER_INFO.INPUT_EVENT evt)
	{
		if (m_input_delegate == null)
			return;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		m_input_delegate(ref ptr);
	}
}

public class UIButton : AutoSpriteControlBase
{
}

public class UIActionBtn : UIButton
{
}

// A button that also changes a panel of a panel manager on tap.
public class UIBtnChangePanel : UIButton
{
	public enum ChangeType { SHOW, DISMISS }

	public UIPanelManager panelManager;
	public ChangeType changeType = ChangeType.SHOW;
	public string panel = "";

	protected override void on_tap()
	{
		if (!panelManager)
			return;
		if (changeType == ChangeType.SHOW)
			panelManager.BringIn(panel);
		else
			panelManager.Dismiss();
	}
}

// A button that steps through named states, one per tap.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] states = { "Off", "On" };

	private int m_state;

	public string StateName { get { return states[m_state]; } }

	public void SetToggleState(int stateNum)
	{
		m_state = stateNum;
	}

	protected override void on_tap()
	{
		m_state = (m_state + 1) % states.Length;
	}
}
