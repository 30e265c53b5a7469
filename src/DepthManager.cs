/*
 * Assigns Unity render-queue numbers so objects draw in a fixed layer order; each
 * setup_render_queue overload unwraps one level (GameObject to Renderer to Material) and passes it
 * on, stopping quietly at the first null or destroyed object.
 */
using UnityEngine;

public class DepthManager : MonoBehaviour 
{
	/// <summary>
	/// Values are render-queue numbers, drawn from low to high; unnumbered members follow the one
	/// before, so DEPTH_WATER is 2001 and DEPTH_ABOVE_WATER is 2002.
	/// </summary>
	public enum DepthValues 
	{
		//Background
		DEPTH_BACKGROUND = 1000,
		
		//Geometry
		DEPTH_GEOMETRY = 2000,
		DEPTH_WATER,
		DEPTH_ABOVE_WATER,
		
		//Transparancy
		DEPTH_TRANSPARENT = 3000,
		DEPTH_INGAME_UI = 3010,
		DEPTH_INGAME_UI2 = 3011,
		DEPTH_INGAME_UI3 = 3012,

		DEPTH_UI = 3020,
		DEPTH_UI2 = 3030,
		DEPTH_UI3 = 3040,
		DEPTH_UI4 = 3050,
		DEPTH_UI5 = 3060,
		DEPTH_UI6 = 3070,
		DEPTH_UI7 = 3080,
		DEPTH_UI8 = 3085,
		DEPTH_UI9 = 3090,
		DEPTH_UI10 = 3095,
		
		//Overlay
		DEPTH_OVERLAY = 4000,
		DEPTH_OVERLAY2 = 4010,
	}
	
	public static void setup_render_queue( GameObject game_object, DepthValues depth_value )
	{
		if( game_object )
			setup_render_queue( game_object.renderer, depth_value );
	}
	
	public static void setup_render_queue( Renderer renderer, DepthValues depth_value )
	{
		if( renderer )
			setup_render_queue( renderer.material, depth_value );
	}
	
	public static void setup_render_queue( Material material, DepthValues depth_value )
	{
		if( material )
			material.renderQueue = (int)depth_value;
	}
}
