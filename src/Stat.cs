/*
 * Serializable classes hold base and increment values for attack, damage, distance, stamina and
 * recovery, and Stat shows and buys upgrade levels for one stat. Stat keeps its level in
 * PlayerPrefs under "Stat_" plus statIndex and draws it as active children of groupActive. Upgrade
 * asks SetStat for the next level, which charges the price at that index of
 * GameSettings.UpdatePrices, saves the level and redraws, or opens the no-money window when Money
 * is short.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AnalyticsPack;

[System.Serializable]
public class Strength
{
    public float LightAttackBase;
    public float LightAttackInc;
    public float HeavyAttackBase;
    public float HeavyAttackInc;
}
[System.Serializable]
public class Power
{
    public float LightDamageBase;//Урон
    public float LightDamageInc;

    public float LightDistanceBase;//Дистанция
    public float LightDistanceInc;

    public float HeavyDamageBase;
    public float HeavyDamageInc;

    public float HeavyDistanceBase;
    public float HeavyDistanceInc;
}
[System.Serializable]
public class Stamina
{
    public float StaminaBase;//Стамина
    public float StaminaInc;
}
[System.Serializable]
public class Recovery
{
    public float RecoveryBase;//Востановление
    public float RecoveryInc;
}
public class Stat : MonoBehaviour {

    public int statIndex;
    public Transform groupActive;
    public GameObject UpInd;
    public GameObject coin;
    public Button btnUp;
    public Text txtCost;
    public Text maxText;

    private GameObject NoMoneyWindow;
    /// <summary>
    /// Caches the no-money window for SetStat's failure branch, then draws the saved level, which
    /// is 0 when no key exists yet.
    /// </summary>
    void Start(){
        NoMoneyWindow = MenuManager.Instance.NoMoneyWindow;
        Draw(PlayerPrefs.GetInt("Stat_" + statIndex, 0));
    }

    public void Upgrade(){
        SetStat(PlayerPrefs.GetInt("Stat_" + statIndex, 0) + 1);
    }

    /// <summary>
    /// Level val lights the first val children. The last index of UpdatePrices is the top level:
    /// with 6 prices, level 5 disables the button and hides the cost, while level 2 shows the price
    /// at index 3, the next purchase.
    /// </summary>
    public void Draw(int val){
        for (int i = 0; i < groupActive.childCount; i++){
            if (i < val){
                groupActive.GetChild(i).gameObject.SetActive(true);
            }else{
                groupActive.GetChild(i).gameObject.SetActive(false);
            }
        }
        if (val == GameSettings.Instance.UpdatePrices.Length-1){
            btnUp.interactable = false;
            txtCost.gameObject.SetActive(false);
            maxText.gameObject.SetActive(true);
            UpInd.SetActive(false);
            coin.SetActive(false);
        }else{
            btnUp.interactable = true;
            txtCost.gameObject.SetActive(true);
            maxText.gameObject.SetActive(false);
            txtCost.text = GameSettings.Instance.UpdatePrices[val + 1].ToString();
            UpInd.SetActive(true);
            coin.SetActive(true);
        }
    }
    /// <summary>
    /// Levels at or past the array length are ignored. The analytics fraction is the level over the
    /// top index, e.g. level 3 with 6 prices gives 0.6.
    /// </summary>
    public void SetStat(int val){      
        if (val < GameSettings.Instance.UpdatePrices.Length){
            var cost = GameSettings.Instance.UpdatePrices[val];
            if(cost <= MenuManager.Instance.Money){
                AnalyticsWizard.Instance.BuyUpgrade(1, statIndex+1, val/((float)(GameSettings.Instance.UpdatePrices.Length - 1)));
                AdsController.Instance.Show("upgrade");
                PlayerPrefs.SetInt("Stat_" + statIndex, val);
                MenuManager.Instance.Money -= cost;
                Draw(val);
            }else{
                NoMoneyWindow.SetActive(true);
                AnalyticsWizard.Instance.NoMoney();
                AnalyticsWizard.Instance.gameObject.GetComponent<AnalyticsWindow>().ApplyWindow(Menu.NoMoneyWindow);
            }  
        }
    }
}
