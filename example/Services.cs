// The service prefabs (Tapjoy, Flurry, billing, cross-promo, AdMob) that MainMenu and GameUIManager instantiate
// when the service's object is not found; the plugins' managers name their objects and keep them across scenes.
using UnityEngine;

public static class Services
{
	public static GameObject Tapjoy()
	{
		return Kit.Prefab("TapjoyAndroidManager", p => { Kit.Add<TapjoyAndroidManager>(p); Kit.Add<global::Tapjoy>(p); });
	}

	public static GameObject Flurry()
	{
		return Kit.Prefab("Flurry", p => { Kit.Add<global::Flurry>(p); Kit.Add<BePersistant>(p); });
	}

	public static GameObject IAB()
	{
		return Kit.Prefab("IABAndroidManager", p => Kit.Add<IABAndroidManager>(p));
	}

	public static GameObject CrossPromo()
	{
		return Kit.Prefab("CrossPromoManager", p => Kit.Add<CrossPromoManager>(p));
	}

	public static GameObject AdMob()
	{
		return Kit.Prefab("AdMobAndroidManager", p => Kit.Add<AdMobAndroidAdapter>(p));
	}
}
