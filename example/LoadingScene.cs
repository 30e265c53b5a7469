// The "Loading" scene: the script that loads the scene MainMenu asked for.
using UnityEngine;

public static class LoadingScene
{
	public static void Build()
	{
		Kit.Add<LoadingScreen>(Kit.Obj("LoadingScreen"));
	}
}
