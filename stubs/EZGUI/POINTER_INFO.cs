// Stand-in for the EZ GUI / SpriteManager 2 UI kit: POINTER_INFO (one pointer event) and the input delegate type.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, RELEASE, TAP, DRAG, RELEASE_OFF }

	public INPUT_EVENT evt;
	public Vector3 inputDelta; // screen pixels moved this frame
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
