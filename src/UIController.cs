/*
 * Runs the in-level HUD: a start countdown that reveals the control panels, endurance bars that
 * mirror the player, and buttons that forward to PlayerController. Update polls
 * PlayerController.Instance every frame and sets which buttons work from the knockout and
 * carried-object state. The attack and jump handlers recheck those interactable flags before
 * acting. Win and lose freeze time, add coins to Money in PlayerPrefs, show result screens and
 * report to analytics and ads, while Revival restores time and clears the screens one physics step
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AnalyticsPack;

public class UIController : MonoBehaviour
{
    private static UIController _instance;
    public static UIController Instance
    {
        get
        {
            // Looks the object up on first access, or again once Unity's overloaded null check
            // reports the cached one destroyed.
            if(_instance == null)
            {
                _instance = FindObjectOfType<UIController>();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Not cached: every read and write goes straight to the PlayerPrefs key, so Money += x reads,
    /// adds and writes back.
    /// </summary>
    public int Money
    {
        get { return PlayerPrefs.GetInt("Money", 0); }
        set { PlayerPrefs.SetInt("Money", value); }
    }
    public Button TakeButton;
    public Button ThrowButton;
    public GameObject LoadingScreen;

    public Button lightAttackButton, heavyAttackButton, jumpButton;

    public Slider Endurance, EnduranceRed;

    public Text WinMoneyText, LooseMoneyText;
    public Text CountdownText;
    /// <summary>
    /// ToString("0") rounds, so 3.4 shows "3" and 1.2 shows "1". From 0.5 down "GO!" shows, and at
    /// -0.5, about a second later, play starts.
    /// </summary>
    private float CountdownTime = 3.4f;

    [HideInInspector]
    public bool start = false;

    /// <summary>
    /// Keeps the lose reward and lose reporting to a single run per scene load.
    /// </summary>
    private bool loose;

    public GameObject[] StartInvisible;
    public GameObject WinScreen, LooseScreen, RevivalScreen;

    public Image Icon;
    
    private void Start()
    {
        AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindow(Menu.GameWindow);
        // Adds one to the stored difficulty, so the default 0 is reported as level difficulty 1.
        AnalyticsWizard.Instance.StartLevel(1, PlayerPrefs.GetInt("Difficulty", 0) + 1);

        foreach (var item in StartInvisible)
        {
            item.SetActive(false);
        }
        Messenger.OnWinLevel += YouWin;
        Messenger.OnClearPrefs += Clear;
    }
    /// <summary>
    /// Wipes every saved key, Money included, then reloads scene 0.
    /// </summary>
    private void Clear()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        SceneManager.LoadSceneAsync(0);
    }

    private void OnDestroy()
    {
        Messenger.OnWinLevel -= YouWin;
        Messenger.OnClearPrefs -= Clear;
    }

    private void Update()
    {
        CountdownTime -= Time.deltaTime;
        CountdownText.text = CountdownTime.ToString("0");
        if (CountdownTime <= 0.5f)
        {
            CountdownText.text = "GO!";
            if(CountdownTime <= -0.5f)
            {
                // CountdownTime keeps falling, so this block runs again on every later frame.
                start = true;
                foreach (var item in StartInvisible)
                {
                    item.SetActive(true);
                }
                CountdownText.gameObject.SetActive(false);
            }
        }

        // Countdown runs even without a player; everything below needs one.
        if (PlayerController.Instance == null) return;

        // Maps the endurance ratio onto 0.1–1.0 so the bar never looks empty, for example a ratio
        // of 0.5 gives 0.55.
        Endurance.value = PlayerController.Instance.Endurance / PlayerController.Instance.MaxEndurance * 0.9f + 0.1f;
        EnduranceRed.value = PlayerController.Instance.Endurance / PlayerController.Instance.MaxEndurance * 0.9f + 0.1f;
        if(PlayerController.Instance.isKnockout)
        {
            EnduranceRed.gameObject.SetActive(true);
        }
        else
        {
            EnduranceRed.gameObject.SetActive(false);
        }

        if(PlayerController.Instance != null && start)
        {
            // Order matters: this re-enables every panel button when not knocked out, and the
            // lines below then disable attack and jump while an object is held.
            SetInteractable(!PlayerController.Instance.isKnockout);

            if (!PlayerController.Instance.isKnockout)
            {
                lightAttackButton.interactable = !PlayerController.Instance.takeObject.isHas();
                heavyAttackButton.interactable = !PlayerController.Instance.takeObject.isHas();
                jumpButton.interactable = !PlayerController.Instance.takeObject.isHas();
            }
        }
    }

    public void SetInteractable(bool interactable)
    {
        foreach (var Scr in StartInvisible)
        {
            foreach (var item in Scr.GetComponentsInChildren<Button>())
            {
                item.interactable = interactable;
            }
        }
    }
    public void CanRun(bool can)
    {
        PlayerController.Instance.canRun = can;
    }
    public void Take()
    {
        PlayerController.Instance.takeObject.Take();
    }
    public void Throw()
    {
        PlayerController.Instance.takeObject.Throw();
    }
    /// <summary>
    /// Handlers check the button state so input reaching a disabled button does nothing; Take and
    /// Throw have no such check.
    /// </summary>
    public void AtackLight()
    {
        if (lightAttackButton.interactable)
            PlayerController.Instance.AtackLight();
    }
    public void AtackHeavy()
    {
        if (heavyAttackButton.interactable)
            PlayerController.Instance.AtackHeavy();
    }
    public void JumpEnergy()
    {
        if (jumpButton.interactable)
            PlayerController.Instance.JumpEnergy();
    }
    public void Jump()
    {
        if (jumpButton.interactable)
            PlayerController.Instance.Jump();
    }
    public void PauseOn()
    {
        // Freezes gameplay until pauseOff sets the scale back to 1.
        Time.timeScale = 0f;
        AdsManager.Instance.Show("pause");
    }
    public void pauseOff()
    {
        Time.timeScale = 1f;
    }
    public void Restart()
    {
        SceneManager.LoadSceneAsync(1);
    }
    public void InShop()
    {
        // The flag tells scene 0 whether to open on the shop (1) or the menu (0).
        PlayerPrefs.SetInt("MenuActive", 1);
        SceneManager.LoadSceneAsync(0);
    }
    public void InMenu()
    {
        PlayerPrefs.SetInt("MenuActive", 0);
        SceneManager.LoadSceneAsync(0);
    }
    public void YouWin()
    {
        Time.timeScale = 0;
        int reward = PlayerPrefs.GetInt("RewardForEnemy", 0);
        int rewardForWin = PlayerPrefs.GetInt("RewardForWin", 0);
        // For example, RewardForEnemy 10, three victims and RewardForWin 50 give 80 coins.
        int totalReward = reward * Death.Instance.MyVictims + rewardForWin;
        Money += totalReward;
        WinMoneyText.text = totalReward.ToString();
        WinScreen.SetActive(true);

        AnalyticsWizard.Instance.WinLevel(PlayerPrefs.GetInt("Difficulty", 0) + 1);
        AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindow(Menu.WinWindow);
        AdsManager.Instance.Show("winlose");
    }

    public void Submit()
    {
        AdsManager.Instance.Show("totem");
    }

    /// <summary>
    /// With Revival true only the revival offer appears, and time stays frozen. Otherwise the loss
    /// is settled once, paying kill rewards without the win bonus: 10 times 3 victims gives 30.
    /// </summary>
    public void YouLose(bool Revival)
    {
        Time.timeScale = 0;
        if(!Revival)
        {
            if (!loose)
            {
                loose = true;
                int reward = PlayerPrefs.GetInt("RewardForEnemy", 0);
                int rewardForWin = PlayerPrefs.GetInt("RewardForWin", 0);
                int totalReward = reward * Death.Instance.MyVictims;
                Money += totalReward;
                LooseMoneyText.text = totalReward.ToString();
                LooseScreen.SetActive(true);
                RevivalScreen.SetActive(false);
                AnalyticsWizard.Instance.LoseLevel(PlayerPrefs.GetInt("Difficulty", 0) + 1);
                AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindow(Menu.LoseWindow);
                AdsManager.Instance.Show("winlose");
            }
        }
        else
        {
            RevivalScreen.SetActive(true);
        }
    }

    public void Revival()
    {
        Debug.Log("Rev " + Death.Instance.myDeath);
        Time.timeScale = 1;
        SpawnPlayers.Instance.Revival();
        LoadingScreen.SetActive(true);
        // Time is restored first because a WaitForFixedUpdate would not finish while the time
        // scale is 0.
        StartCoroutine(next());
    }

    /// <summary>
    /// After one physics step, hides the loading and result screens and counts the revival in
    /// myDeath.
    /// </summary>
    IEnumerator next()
    {
        yield return (new WaitForFixedUpdate());
        Time.timeScale = 1;
        LoadingScreen.SetActive(false);
        LooseScreen.SetActive(false);
        RevivalScreen.SetActive(false);
        Death.Instance.myDeath++;
    }

    public void HideUI()
    {
        // Deactivates only direct children; deeper objects keep their own active flags.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
