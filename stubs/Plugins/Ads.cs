// Stand-ins for the ad SDKs: nothing is shown, the placement is logged. Ads are on, as for a player
// who has not bought the no-ads purchase; only a test's own call switches them off.
using UnityEngine;

public class AdsManager
{
    private static AdsManager _instance;
    public static AdsManager Instance => _instance ??= new AdsManager();

    public void Show(string placement) => Debug.Log("Ad: " + placement);
}

public class AdsController
{
    private static AdsController _instance;
    public static AdsController Instance => _instance ??= new AdsController();

    public void Show(string placement) => Debug.Log("Ad: " + placement);
}

public class Admanager
{
    private static Admanager _instance;
    public static Admanager Instance => _instance ??= new Admanager();
    private bool adsEnabled = true;

    public bool IsAdsEnabled() => adsEnabled;

    /// <summary>
    /// For tests only: what the no-ads purchase would switch.
    /// </summary>
    public void SetAdsEnabled(bool enabled) => adsEnabled = enabled;
}

public class FakeManager
{
    private static FakeManager _instance;
    public static FakeManager Instance => _instance ??= new FakeManager();
    public bool Ads = true;
}
