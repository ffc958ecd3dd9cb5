/*
 * Drives the menu. It opens the screen saved under "MenuActive", tells analytics which window is
 * showing and reacts to SettingsManager events. Money, difficulty, location, skin choice and
 * purchases are all kept in PlayerPrefs. Update rebuilds every label and button every frame from
 * PlayerPrefs and GameSettings. Start subscribes to the events and loads the purchase arrays;
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AnalyticsPack;

public class MenuManager : MonoBehaviour
{
	private static MenuManager _instance;

	public static MenuManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<MenuManager>();
			}
			return _instance;
		}
	}

	public GameObject[] Screens;

	[HideInInspector]
	private int CurrentScinNumber;
	public Transform Characters;

    public Button NextButton;

    public Button PlayButton;

    public Text[] MoneyText;
	public Text ScinName;
	public GameObject UnlockItScreen;

	// Сложность поиска
	public Text DifficultyText;
	[HideInInspector]
	public int CurrentDiff
	{
		get
		{
			// Every read also rewrites the three reward keys from the saved difficulty. Update
			// reads this several times per frame, so those keys are refreshed constantly. The
			// value must be a valid index into Difficiltys.
			int value = PlayerPrefs.GetInt("Difficulty", 0);
			PlayerPrefs.SetInt("RewardForEnemy", GameSettings.Instance.Difficiltys[value].RewardForEnemy);
			PlayerPrefs.SetInt("RewardForWin", GameSettings.Instance.Difficiltys[value].RewardForWin);
			PlayerPrefs.SetInt("Specs", GameSettings.Instance.Difficiltys[value].Specs);
			return value;
		}
		set
		{
			PlayerPrefs.SetInt("Difficulty", value);
			PlayerPrefs.SetInt("RewardForEnemy", GameSettings.Instance.Difficiltys[value].RewardForEnemy);
			PlayerPrefs.SetInt("RewardForWin", GameSettings.Instance.Difficiltys[value].RewardForWin);
			PlayerPrefs.SetInt("Specs", GameSettings.Instance.Difficiltys[value].Specs);
		}
	}

	[HideInInspector]
    public int Money
    {
        get
        {
            // Matters only while no "Money" key exists. The starting amount is NewGameMoney when
            // Admanager reports ads enabled, and AmazonMoney otherwise.
            if (Admanager.Instance.IsAdsEnabled())
                return PlayerPrefs.GetInt("Money", GameSettings.Instance.NewGameMoney);
            else
                return PlayerPrefs.GetInt("Money", GameSettings.Instance.AmazonMoney);
        }
        set
        {
            PlayerPrefs.SetInt("Money", value);
        }
    }
	private int LocationNumber
	{
		get
		{
			// LocationsManager reads the same key to choose which location scene to load.
			return PlayerPrefs.GetInt("LocationNumber", 0);
		}
		set
		{
			PlayerPrefs.SetInt("LocationNumber", value);
		}
	}
	public Text LocationName;
	public Image LocationImage;
	public Button BuyLocationButton;
	public Text LocationPrice;
	public GameObject NoMoneyWindow;
	public Button nextLocation;
	public Button nextDiff;
	public Button prewLocation;
	public Button prewDiff;
	private void Start()
	{
        SettingsManager.OnAddMoney += AddMoney;
        SettingsManager.OnClearPrefs += Clear;
        SettingsManager.OnOpenSkins += onOpenSkins;
		Time.timeScale = 1;
		// Picks the screen to open; it is reset to 0 below, so the next menu load opens screen 0
		// unless something sets the key again.
		int n = PlayerPrefs.GetInt("MenuActive", 0);
		for (int i = 0; i < Screens.Length; i++)
		{
			if (i == n)
				Screens[i].SetActive(true);
			else
				Screens[i].SetActive(false);
		}
		// Screens 0, 1 and 2 are the MainMenu, ShopWindow and Levels analytics windows.
		if (Screens[0].activeSelf)
		{
			AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindow(Menu.MainMenu);
		}
		else
			if (Screens[1].activeSelf)
			{
				AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindow(Menu.ShopWindow);
			}
			else
				if (Screens[2].activeSelf)
				{
					AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindow(Menu.Levels);
				}
		PlayerPrefs.SetInt("MenuActive", 0);
		// Both arrays must be filled before SetCurrentScin, because it calls isBought.
		LoadBoughtSkins();
        LoadBoughtLocations();
        SetCurrentScin(PlayerPrefs.GetInt("CurentScin", 0), false);
	}
    private void onOpenSkins()
    {
        // Each skin goes through BoughtScin, so every index sends a BuyItem event and saves all
        // flags again.
        for (int i = 0; i < Characters.childCount; i++)
        {
            BoughtScin(i);
        }
    }
    private void AddMoney(int amount)
	{
		// Goes through the Money property, so the new total is written to PlayerPrefs at once.
		Money += amount;
	}

	private void Clear()
	{
		// Wipes every saved value, then reloads build index 0 from scratch.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		SceneManager.LoadSceneAsync(0, LoadSceneMode.Single);
	}
	private void OnDestroy()
	{
        SettingsManager.OnAddMoney -= AddMoney;
        SettingsManager.OnClearPrefs -= Clear;
        SettingsManager.OnOpenSkins -= onOpenSkins;
    }

    public void LoadBoughtSkins()
	{
		// The array is sized once from the number of Characters children and then reused. A
		// missing key reads as not bought.
		if (BoughtSkins == null)
		{
			BoughtSkins = new bool[Characters.childCount];
		}
		for (int i = 0; i < BoughtSkins.Length; i++)
		{
			bool value = false;
			if (PlayerPrefs.GetInt("BoughtSkins_" + i, 0) == 1)
			{
				value = true;
			}
			BoughtSkins[i] = value;
		}
		// The first skin is always owned.
		BoughtSkins[0] = true;

        // Without ads, every skin is marked owned in memory only. It reaches PlayerPrefs only if
        // SaveBoughtSkins runs later.
        if (!Admanager.Instance.IsAdsEnabled())
        {
            for (int i = 0; i < BoughtSkins.Length; i++)
            {
                BoughtSkins[i] = true;
            }
        }
    }

	public void SaveBoughtSkins()
	{
		// Writes 1 or 0 under "BoughtSkins_" plus the index, for every slot.
		for (int i = 0; i < BoughtSkins.Length; i++)
		{
			if (BoughtSkins[i])
				PlayerPrefs.SetInt("BoughtSkins_" + i, 1);
			else
				PlayerPrefs.SetInt("BoughtSkins_" + i, 0);
		}
	}

    public void LoadBoughtLocations()
    {
        if (BoughtLocations == null)
        {
            // Sized from GameSettings.Locations, so it matches the location list rather than the
            // scene count.
            BoughtLocations = new bool[GameSettings.Instance.Locations.Length];
        }
        for (int i = 0; i < BoughtLocations.Length; i++)
        {
            bool value = false;
            if (PlayerPrefs.GetInt("BoughtLocations_" + i, 0) == 1)
            {
                value = true;
            }
            BoughtLocations[i] = value;
        }
        // The first location is always owned.
        BoughtLocations[0] = true;
    }

    public void SaveBoughtLocations()
    {
        for (int i = 0; i < BoughtLocations.Length; i++)
        {
            if (BoughtLocations[i])
                PlayerPrefs.SetInt("BoughtLocations_" + i, 1);
            else
                PlayerPrefs.SetInt("BoughtLocations_" + i, 0);
        }
    }

    /// <summary>
    /// Null until LoadBoughtSkins and LoadBoughtLocations run in Start; isBought and
    /// isLocationBought index them directly.
    /// </summary>
    private bool[] BoughtSkins;
    private bool[] BoughtLocations;

    public bool isBought(int Number)
	{
		return BoughtSkins[Number];
	}

	public void BoughtScin(int Number)
	{
		// Skins carry no price check here. The analytics item number is 1-based (Number + 1).
		BoughtSkins[Number] = true;
		AnalyticsWizard.Instance.BuyItem(1, Number + 1);
		SaveBoughtSkins();
	}

	public void BoughtCurrentScin()
	{
		BoughtScin(CurrentScinNumber);
	}

	public bool isLocationBought(int Number)
	{
		return BoughtLocations[Number];
	}

	public void BoughtLocation(int Number)
	{
        // Example: with Money 500 and price 300, Money becomes 200, the flag is saved, analytics
        // logs location Number + 1 and the "buyloc" ad is shown. With Money 200, the no-money
        // event and window are shown instead.
        if (Money >= GameSettings.Instance.Locations[Number].Price)
        {
            Money -= GameSettings.Instance.Locations[Number].Price;
            BoughtLocations[Number] = true;
            SaveBoughtLocations();
            AnalyticsWizard.Instance.BuyLocation(Number + 1);
            AdsManager.Instance.Show("buyloc");
        }
        else {
            AnalyticsWizard.Instance.NoMoney();
            AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindow(Menu.NoMoneyWindow);
            NoMoneyWindow.SetActive(true);
        }
	}

	public void CloseNoMoney(bool tap)
	{
		// Restores the analytics window of whichever screen lies under the popup. The tap flag
		// only decides whether a tap event is also sent.
		if (Screens[1].activeSelf)
		{
			if (tap)
				AnalyticsWizard.Instance.TapShop();
			AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindowDelayed(Menu.ShopWindow);
		}
		else if (Screens[2].activeSelf)
		{
			if(tap)
				AnalyticsWizard.Instance.TapLevels();
			AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindowDelayed(Menu.Levels);
		}
	}
	public void BoughtCurrentLocation()
	{
		BoughtLocation(LocationNumber);
	}
	/// <summary>
	/// Runs every frame. It toggles the arrows, buttons, money texts, difficulty name and location
	/// details from the saved values.
	/// </summary>
	private void Update()
	{
		
		// Each arrow hides at its end of the list.
		if (CurrentDiff >= GameSettings.Instance.Difficiltys.Length - 1)
		{
			nextDiff.gameObject.SetActive(false);
		}
		else
		{
			nextDiff.gameObject.SetActive(true);
		}
		if (CurrentDiff <= 0)
		{
			prewDiff.gameObject.SetActive(false);
		}
		else
		{
			prewDiff.gameObject.SetActive(true);
		}

		if (LocationNumber >= GameSettings.Instance.Locations.Length - 1)
		{
			nextLocation.gameObject.SetActive(false);
		}
		else
		{
			nextLocation.gameObject.SetActive(true);
		}
		if (LocationNumber <= 0)
		{
			prewLocation.gameObject.SetActive(false);
		}
		else
		{
			prewLocation.gameObject.SetActive(true);
		}

		// An unowned skin can be displayed, but Next stays disabled until it is bought.
		if (isBought(CurrentScinNumber))
        {
            NextButton.interactable = true;
        }
        else
        {
            NextButton.interactable = false;
        }
        foreach (Text txt in MoneyText)
        {
            txt.text = Money.ToString();
        }
		DifficultyText.text = GameSettings.Instance.Difficiltys[CurrentDiff].Name;
		LocationName.text = GameSettings.Instance.Locations[LocationNumber].Name;
		LocationImage.sprite = GameSettings.Instance.Locations[LocationNumber].Image;
		// While the selected location is not owned, Play is disabled and the buy button shows its
		// price.
		if (isLocationBought(LocationNumber))
		{
			BuyLocationButton.gameObject.SetActive(false);
			PlayButton.interactable = true;
		}
		else
		{
			PlayButton.interactable = false;
			BuyLocationButton.gameObject.SetActive(true);
			LocationPrice.text = GameSettings.Instance.Locations[LocationNumber].Price.ToString();
		}
	}
	public void NextDiff()
	{
		// Bounds are checked here as well, so calling this at the end of the list does nothing.
		if (CurrentDiff < GameSettings.Instance.Difficiltys.Length - 1)
		{
			
			CurrentDiff += 1;
		}
	}
	public void PrewDiff()
	{
		if (CurrentDiff > 0)
		{
			CurrentDiff -= 1;
		}
	}
	public void NextLocation()
	{
		if (LocationNumber < GameSettings.Instance.Locations.Length - 1)
		{
			
			// The setter saves at once, so the next game scene load uses the new location.
			LocationNumber += 1;
		}
	}
	public void PrewLocation()
	{
		if (LocationNumber > 0)
		{
			LocationNumber -= 1;
		}
	}

	public void SetCurrentScinButton(int Number)
	{
		// The button path shows the unlock prompt; Start passes false to skip it.
		SetCurrentScin(Number, true);
	}

	public void SetCurrentScin(int Number, bool showUnlockIt)
	{
		// An unowned skin is still selected and saved; only the prompt depends on ownership.
		// Number must be valid for both Characters and ScinNames.
		if (!isBought(Number))
		{
			if(showUnlockIt)
				UnlockItScreen.SetActive(true);
		}
		CurrentScinNumber = Number;
		ScinName.text = GameSettings.Instance.ScinNames[CurrentScinNumber];
		PlayerPrefs.SetInt("CurentScin", CurrentScinNumber);
		// Exactly one character child stays active: the selected one.
		for (int i = 0; i < Characters.childCount; i++)
		{
			if (i == CurrentScinNumber)
				Characters.GetChild(i).gameObject.SetActive(true);
			else
				Characters.GetChild(i).gameObject.SetActive(false);
		}
	}

	public void GetRewardMoney()
	{
        // Adds the configured reward through the Money setter, which saves it.
        Money += GameSettings.Instance.RewardMoney;
	}

	public void StartGame()
	{
		// Replaces the menu with build index 1.
		SceneManager.LoadSceneAsync(1, LoadSceneMode.Single);
	}

}
