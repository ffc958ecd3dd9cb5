/*
 * Registers the scenes, loads scene 0, advances 0.02 seconds, broadcasts the start message, then
 * runs each input line through Host.Execute.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

Scenes.Register();
SceneManager.LoadSceneAsync(0);
Time.Run(0.02f);
WaitAgeRestrictionAgeIsNotDependentBroadcastReceiver.Broadcast("StartAgeDependentPlugins");

string line;
while ((line = Console.ReadLine()) != null)
{
    string output = Host.Execute(line);
    if (output.Length > 0)
    {
        Console.WriteLine(output);
    }
}

// Unity saves the PlayerPrefs on quit.
PlayerPrefs.Save();
