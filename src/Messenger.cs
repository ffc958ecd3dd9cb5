/*
 * Static events through which any code can announce a won level or cleared prefs.
 */
using System;

public static class Messenger
{
    public static event Action OnWinLevel;
    public static event Action OnClearPrefs;

    public static void WinLevel()
    {
        OnWinLevel?.Invoke();
    }

    public static void ClearPrefs()
    {
        OnClearPrefs?.Invoke();
    }
}
