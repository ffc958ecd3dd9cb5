/*
 * Holds inspector-set money, skin, upgrade-price, difficulty and location settings on one scene
 * component, reached through a lazily found static instance.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour {

    [Header("Setings")]
    public int NewGameMoney = 100;
    public int AmazonMoney = 7100;
    public int RewardMoney = 250;

    public string[] ScinNames;

    public int[] UpdatePrices;

    public DifficiltySetings[] Difficiltys;
    public LocationSetings[] Locations;

    private static GameSettings _instance;
    public static GameSettings Instance {
        get {
            if (_instance == null) {
                // Searches the scene only while the cached reference is null, including after the
                // component is destroyed.
                _instance = FindObjectOfType<GameSettings>();
            }

            return _instance;
        }
    }

    public void Start() {
        // Saves the skin-name count to player prefs when the component starts.
        PlayerPrefs.SetInt("SkinsNumber", ScinNames.Length);
    }
}
