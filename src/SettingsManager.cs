using System;
using UnityEngine;

/// <summary>
/// The settings window's buttons, in the menu and in the fight.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    public static event Action<int> OnAddMoney;
    public static event Action OnClearPrefs;
    public static event Action OnOpenSkins;

    public void AddMoney(int amount)
    {
        OnAddMoney?.Invoke(amount);
    }

    /// <summary>
    /// Messenger's clear reaches the fight's UIController too.
    /// </summary>
    public void ClearPrefs()
    {
        OnClearPrefs?.Invoke();
        Messenger.ClearPrefs();
    }

    public void OpenSkins()
    {
        OnOpenSkins?.Invoke();
    }
}
