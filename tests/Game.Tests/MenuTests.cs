/*
 * Tests of the main menu that start from the base class's wiped saves, set any PlayerPrefs they
 * need, load the menu with Menu() and drive it with host command strings through Do. They read
 * results back through Shown, Get, Prefs and the captured console log. Most command lists end with
 * a wait so the menu's per-frame updates run before the asserts. Saved state lives in PlayerPrefs,
 * so many tests check both the text on screen and the stored ints.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    /// <summary>
    /// Each key is read as an int with -1 for a key never written, and the values are joined by
    /// spaces, so "1 0 1" is three stored values and "-1" means the key is absent.
    /// </summary>
    static string Prefs(params string[] keys) => string.Join(" ", keys.Select(k => PlayerPrefs.GetInt(k, -1)));

    /// <summary>
    /// activeInHierarchy is false when any parent is inactive, unlike the activeSelf checks below,
    /// which read only the object's own flag.
    /// </summary>
    static bool Active(string name) => Host.Find(name).activeInHierarchy;

    [Fact]
    public void OpensOnTheSavedScreenWithTheSavedChoices()
    {
        // These values are written before Menu() loads the scene, so the test checks what the menu
        // reads on start: screen index, coins, skin, difficulty and location.
        PlayerPrefs.SetInt("MenuActive", 2);
        PlayerPrefs.SetInt("Money", 300);
        PlayerPrefs.SetInt("CurentScin", 2);
        PlayerPrefs.SetInt("Difficulty", 1);
        PlayerPrefs.SetInt("LocationNumber", 1);
        Menu();
        Assert.False(Active("MainScreen"));
        // Difficulty 1 is shown as "Normal" and location 1 as "Roof", the same names the stepping
        // tests reach.
        Assert.Equal(("300", "Normal", "Roof"), (Shown("LevelsMoneyText"), Shown("DifficultyText"), Shown("LocationName")));
        Assert.Equal("Wrestler", Get<Text>("ScinName").text);
        Assert.True(Host.Find("Character2").activeSelf && !Host.Find("Character0").activeSelf);
        Assert.False(Host.Find("UnlockItScreen").activeSelf);
        // The menu is expected to put MenuActive back to 0 once read, so the saved screen applies
        // to one load only.
        Assert.Equal("0", Prefs("MenuActive"));
        Assert.Contains("Analytics: window Levels", Log.ToString());
    }

    [Fact]
    public void WithoutAdsANewPlayerGetsAmazonMoneyAndEverySkin()
    {
        // Ads are turned off before the scene loads, so the new-save values tested here are the
        // ones the menu picks without ads: 7100 coins and skin 2 usable while BoughtSkins_2 stays
        // unwritten.
        Admanager.Instance.SetAdsEnabled(false);
        Menu();
        Do("call ShopScreen SetActive true", "call Menu SetCurrentScinButton 2", "wait 0.02");
        Assert.Equal(("7100", "on", null), (Shown("ShopMoneyText"), Shown("NextButton"), Shown("UnlockItText")));
        Assert.Equal("-1", Prefs("BoughtSkins_2"));
    }

    [Fact]
    public void BrowsingToAnUnownedSkinPromptsToUnlockIt()
    {
        Menu();
        Do("call ShopScreen SetActive true", "call Menu SetCurrentScinButton 1", "wait 0.02");
        // A null from Shown means no line of the host's "show" listing had that name, since
        // FirstOrDefault found no match.
        Assert.Equal(("Boxer", "off"), (Shown("ScinName"), Shown("NextButton")));
        Assert.Equal("Unlock this skin?", Shown("UnlockItText"));
        Assert.True(Active("Character1") && !Host.Find("Character0").activeSelf);
        // Only browsing happened, yet CurentScin is already saved as 1 although that skin is not
        // owned.
        Assert.Equal("1", Prefs("CurentScin"));
    }

    [Fact]
    public void UnlockingTheShownSkinSavesItAndAllowsNext()
    {
        Menu();
        Do("call ShopScreen SetActive true", "call Menu SetCurrentScinButton 2", "call Menu BoughtCurrentScin", "wait 0.02");
        // Skin 0 is owned on a new save, skin 1 stays 0 and the bought skin 2 becomes 1.
        Assert.Equal("1 0 1", Prefs("BoughtSkins_0", "BoughtSkins_1", "BoughtSkins_2"));
        Assert.Equal("on", Shown("NextButton"));
        Assert.Contains("Analytics: BuyItem 1 3", Log.ToString());
    }

    [Fact]
    public void DifficultyStepsWithItsRewardsAndHidesTheArrowsAtTheEnds()
    {
        Menu();
        // From Easy (0), two NextDiff calls reach Hard (2) and the third leaves it there; the next
        // arrow is then hidden.
        Do("call LevelsScreen SetActive true", "call Menu NextDiff", "wait 0.02", "call Menu NextDiff", "wait 0.02", "call Menu NextDiff", "wait 0.02");
        Assert.Equal(("Hard", null, "on"), (Shown("DifficultyText"), Shown("NextDiffButton"), Shown("PrevDiffButton")));
        // Each difficulty step also rewrites RewardForEnemy, RewardForWin and Specs: Hard stores
        // 30, 200 and 20, Easy 10, 50 and 0.
        Assert.Equal("2 30 200 20", Prefs("Difficulty", "RewardForEnemy", "RewardForWin", "Specs"));
        Do("call Menu PrewDiff", "wait 0.02", "call Menu PrewDiff", "wait 0.02", "call Menu PrewDiff", "wait 0.02");
        Assert.Equal(("Easy", "on", null), (Shown("DifficultyText"), Shown("NextDiffButton"), Shown("PrevDiffButton")));
        Assert.Equal("0 10 50 0", Prefs("Difficulty", "RewardForEnemy", "RewardForWin", "Specs"));
    }

    [Fact]
    public void LocationStepsAndAnUnboughtOneShowsItsPriceInsteadOfPlay()
    {
        Menu();
        // Roof is location 1 and the last, so the second NextLocation leaves it there. Roof is
        // unbought, so its price 500 shows and Play is off.
        Do("call LevelsScreen SetActive true", "call Menu NextLocation", "call Menu NextLocation", "wait 0.02");
        Assert.Equal(("Roof", null, "500", "off"), (Shown("LocationName"), Shown("NextLocationButton"), Shown("LocationPrice"), Shown("PlayButton")));
        Assert.Equal("Roof", Get<Image>("LocationImage").sprite.name);
        Do("call Menu PrewLocation", "call Menu PrewLocation", "wait 0.02");
        // At Park, the first location, the previous arrow and the buy button are hidden, and Play
        // is on without any purchase.
        Assert.Equal(("Park", null, null, "on"), (Shown("LocationName"), Shown("PrevLocationButton"), Shown("BuyLocationButton"), Shown("PlayButton")));
        Do("call Menu NextLocation", "wait 0.02");
        Assert.Equal("on", Shown("PrevLocationButton"));
    }

    [Fact]
    public void BuyingALocationTakesItsPriceOrOpensNoMoney()
    {
        Menu();
        // A new save has 100 coins, below Roof's 500, so the purchase opens the no-money window,
        // leaves the coins at 100 and writes no BoughtLocations_1.
        Do("call LevelsScreen SetActive true", "call Menu NextLocation", "call Menu BoughtCurrentLocation", "wait 0.02");
        Assert.Equal(("Not enough coins", "100"), (Shown("NoMoneyText"), Shown("LevelsMoneyText")));
        Assert.Equal("-1", Prefs("BoughtLocations_1"));
        Assert.Contains("Analytics: NoMoney \nAnalytics: window NoMoneyWindow", Log.ToString());
        // 100 + 400 = 500, exactly the price, so this purchase leaves 0 coins and marks location 1
        // bought.
        Do("call SettingsWindow AddMoney 400", "call Menu BoughtCurrentLocation", "wait 0.02");
        Assert.Equal("0 1", Prefs("Money", "BoughtLocations_1"));
        Assert.Equal(("on", null), (Shown("PlayButton"), Shown("BuyLocationButton")));
        Assert.Contains("Analytics: BuyLocation 2\nAd: buyloc", Log.ToString());
    }

    [Fact]
    public void UpgradeCostsCoinsUntilTheTopLevel()
    {
        Menu();
        // The first upgrade takes 50 of the starting 100 coins and raises Stat_0 to 1, with the
        // next one priced at 100. The second call therefore finds only 50 coins and opens the
        // no-money window instead.
        Do("call ShopScreen SetActive true", "call Strength Upgrade", "wait 0.02");
        Assert.Equal(("50 1", "100"), (Prefs("Money", "Stat_0"), Shown("StrengthCost")));
        Assert.Contains("Analytics: BuyUpgrade 1 1 0.25\nAd: upgrade", Log.ToString());
        Do("call Strength Upgrade", "wait 0.02");
        Assert.Equal(("50 1", "Not enough coins"), (Prefs("Money", "Stat_0"), Shown("NoMoneyText")));
        // 50 + 650 = 700 coins pay for the upgrades up to level 4 with nothing left. The last call
        // finds the button off at the top level and changes nothing.
        Do("call SettingsWindow AddMoney 650", "call Strength Upgrade", "call Strength Upgrade", "call Strength Upgrade", "call Strength Upgrade", "wait 0.02");
        Assert.Equal("0 4", Prefs("Money", "Stat_0"));
        Assert.Equal(("off", "MAX", null), (Shown("StrengthButton"), Shown("StrengthMax"), Shown("StrengthCost")));
    }

    [Fact]
    public void RewardAddsCoins()
    {
        Menu();
        // The reward adds 250 to the starting 100, giving 350 both on screen and in the saves.
        Do("call Menu GetRewardMoney", "wait 0.02");
        Assert.Equal(("350", "350"), (Shown("MainMoneyText"), Prefs("Money")));
    }

    [Fact]
    public void ClosingNoMoneyLogsTheTapAndTheScreenAFrameLater()
    {
        Menu();
        // With the shop open the tap is logged at once, but the shop window event only after later
        // frames. Closing from the levels screen logs the window event with no tap.
        Do("call ShopScreen SetActive true", "call Menu CloseNoMoney true");
        Assert.Contains("Analytics: TapShop", Log.ToString());
        Assert.DoesNotContain("window ShopWindow", Log.ToString());
        Do("wait 0.04", "call ShopScreen SetActive false", "call LevelsScreen SetActive true", "call Menu CloseNoMoney false", "wait 0.04");
        Assert.Contains("Analytics: window ShopWindow", Log.ToString());
        Assert.Contains("Analytics: window Levels", Log.ToString());
        Assert.DoesNotContain("TapLevels", Log.ToString());
    }

    [Fact]
    public void SettingsAddCoinsOpenSkinsAndClearSaves()
    {
        Menu();
        Do("call SettingsWindow AddMoney 1000", "call SettingsWindow OpenSkins", "wait 0.02");
        Assert.Equal("1100 1 1 1", Prefs("Money", "BoughtSkins_0", "BoughtSkins_1", "BoughtSkins_2"));
        // The reference is kept from before the clear. Unity's == reports a destroyed object as
        // null, so the later check shows that the menu was destroyed and loaded again.
        var menu = MenuManager.Instance;
        Do("call SettingsWindow ClearPrefs");
        // The "prefs" listing is already empty right after ClearPrefs, before any frame runs.
        Assert.Equal("", Do("prefs"));
        Do("wait 0.02");
        Assert.True(menu == null);
        // The reloaded menu shows 100 again, the coins of a new save.
        Assert.Equal("100", Shown("MainMoneyText"));
    }

    [Fact]
    public void ClearingSavesInTheFightReturnsToTheMenu()
    {
        Fight();
        Do("call SettingsWindow ClearPrefs");
        Assert.Equal("", Do("prefs"));
        Do("wait 0.02");
        // Clearing saves from the fight scene also leads back to build index 0, the menu.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("100", Shown("MainMoneyText"));
    }

    [Fact]
    public void PlayLoadsTheFight()
    {
        Menu();
        Do("call Menu StartGame", "wait 0.02");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // StartGame loads build index 1; the loading text shows and the menu's money text is no
        // longer listed.
        Assert.Equal(("Loading...", null), (Shown("LoadingText"), Shown("MainMoneyText")));
    }

    [Fact]
    public void NextButtonImagesTintWithItsState()
    {
        // Skin 1 is unowned on a new save, so the shop opens with Next disabled. Both the button
        // image and its icon take the button's disabledColor; owned skin 0 turns them white and
        // unowned skin 2 tints the icon again.
        PlayerPrefs.SetInt("CurentScin", 1);
        Menu();
        Do("call ShopScreen SetActive true", "wait 0.02");
        var off = Get<Button>("NextButton").colors.disabledColor;
        Assert.Equal((off, off), (Get<Image>("NextButton").color, Get<Image>("NextButtonIcon").color));
        Do("call Menu SetCurrentScinButton 0", "wait 0.04");
        Assert.Equal((Color.white, Color.white), (Get<Image>("NextButton").color, Get<Image>("NextButtonIcon").color));
        Do("call Menu SetCurrentScinButton 2", "wait 0.04");
        Assert.Equal(off, Get<Image>("NextButtonIcon").color);
    }

    [Fact]
    public void OneAudienceStartsWithItsKeyThenOptsOutAndTakesTheEmail()
    {
        Menu();
        // Menu() already broadcast the age-dependent start, so the plugin init with the key-store
        // key is logged first, then the opt-out and the email in call order.
        Do("call OneAudienceStart OptOut", "call OneAudienceStart SetEmailAddress a@b.c");
        Assert.Contains("OneAudience: init example-app-key\nOneAudience: optout\nOneAudience: email a@b.c", Log.ToString());
    }

    [Fact]
    public void OneAudienceWithoutAKeyNeverStarts()
    {
        Menu();
        // With the key store emptied, a fresh component is added and the broadcast repeated. The
        // log is split into lines and checked for no line that is exactly the init text with an
        // empty key; the init from Menu() stays in the log with its key.
        Get<KeyStoreManager>("KeyStore").Entries.Clear();
        new GameObject("NoKey").AddComponent<OneAudienceStart>();
        WaitAgeRestrictionAgeIsNotDependentBroadcastReceiver.Broadcast("StartAgeDependentPlugins");
        Assert.DoesNotContain("OneAudience: init ", Log.ToString().Split('\n'));
    }
}
