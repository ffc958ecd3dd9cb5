using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as example/Program.cs does, from wiped saves, and drives it with the host's commands.
/// </summary>
public abstract class Play
{
    protected readonly StringWriter Log = new StringWriter();

    protected Play()
    {
        // The last test's objects are torn down first, as their messages draw random numbers too.
        Scenes.Register();
        SceneManager.LoadSceneAsync(0);
        Time.Run(0.02f);
        Console.SetOut(Log);
        PlayerPrefs.DeleteAll();
        Admanager.Instance.SetAdsEnabled(true);
        UnityEngine.Random.InitState(1);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
    }

    protected static void Menu()
    {
        Scenes.Register();
        SceneManager.LoadSceneAsync(0);
        Time.Run(0.02f);
        WaitAgeRestrictionAgeIsNotDependentBroadcastReceiver.Broadcast("StartAgeDependentPlugins");
    }

    /// <summary>
    /// The menu's Play, then the countdown.
    /// </summary>
    protected static void Fight()
    {
        Menu();
        Do("call Menu StartGame", "wait 4.5");
    }

    protected static string Do(params string[] lines) => string.Join("\n", lines.Select(Host.Execute));

    protected static T Get<T>(string name) => Host.Find(name).GetComponent<T>();

    protected static string Shown(string name) => Do("show").Split('\n').FirstOrDefault(l => l.Split(' ')[1] == name + ":")?.Split(": ")[1];
}
