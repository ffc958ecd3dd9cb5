// Stand-ins for the analytics SDK: each event is logged with its values, nothing is sent.
using System.Collections;
using UnityEngine;

namespace AnalyticsPack
{
    public class Ev { }
}

public class AnalyticsWizard : MonoBehaviour
{
    private static AnalyticsWizard _instance;
    public static AnalyticsWizard Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AnalyticsWizard>();
            }
            return _instance;
        }
    }

    private static void Log(string name, params object[] values) => Debug.Log("Analytics: " + name + " " + string.Join(" ", values));

    public void BuyItem(int type, int item) => Log("BuyItem", type, item);
    public void BuyLocation(int location) => Log("BuyLocation", location);
    public void BuyUpgrade(int type, int upgrade, float progress) => Log("BuyUpgrade", type, upgrade, progress);
    public void NoMoney() => Log("NoMoney");
    public void TapShop() => Log("TapShop");
    public void TapLevels() => Log("TapLevels");
    public void StartLevel(int type, int level) => Log("StartLevel", type, level);
    public void WinLevel(int level) => Log("WinLevel", level);
    public void LoseLevel(int level) => Log("LoseLevel", level);
}

public class AnalyticsWindow : MonoBehaviour
{
    public void ApplyWindow(AnalyticsPack.Menu window) => Debug.Log("Analytics: window " + window);

    public void ApplyWindowDelayed(AnalyticsPack.Menu window) => StartCoroutine(Delayed(window));

    private IEnumerator Delayed(AnalyticsPack.Menu window)
    {
        yield return null;
        ApplyWindow(window);
    }
}
