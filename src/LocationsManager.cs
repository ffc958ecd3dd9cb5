/*
 * Reads the saved location index and loads the matching scene additively when the object wakes.
 * Once loading finishes, it makes that scene the active one, sets the time scale to 1 and hides
 * the loading screen. Instance looks the object up in the scene on first access and caches it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LocationsManager : MonoBehaviour
{
    private static LocationsManager _instance;

    public static LocationsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LocationsManager>();
            }
            return _instance;
        }
    }

    public GameObject loadingScreen;

    [HideInInspector]
    public int LocationNumber;

    [HideInInspector]
    public bool LoactionIsLoad;

    private void Awake()
    {
        // Defaults to 0 when no location has been saved; MenuManager writes this key.
        LocationNumber = PlayerPrefs.GetInt("LocationNumber", 0);

        StartCoroutine(LoadLoaction(LocationNumber));
    }

    private IEnumerator LoadLoaction(int n)
    {
        // Build indices 0 and 1 are skipped. For example, location 0 loads build index 2 and
        // location 3 loads build index 5.
        n += 2;
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(n, LoadSceneMode.Additive);
        // Polls once per frame until loading is complete.
        while (!asyncOperation.isDone)
        {
            yield return null;
        }
        // Set before the scene is made active and the loading screen is hidden.
        LoactionIsLoad = true;

        // The active scene receives newly instantiated objects and supplies the lighting settings.
        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(n));
        OnLocationsLoad();
    }

    private void OnLocationsLoad()
    {
        Time.timeScale = 1;
        loadingScreen.SetActive(false);
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
