// Stand-ins for the OneAudience SDK, the age gate that starts it and the key store that holds its
// key. Nothing is sent; the key store decodes nothing.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OneAudienceUnity : MonoBehaviour
{
    public void init(string key) => Debug.Log("OneAudience: init " + key);
    public void optout() => Debug.Log("OneAudience: optout");
    public void setEmailAddress(string email) => Debug.Log("OneAudience: email " + email);
}

public static class WaitAgeRestrictionAgeIsNotDependentBroadcastReceiver
{
    private static readonly Dictionary<string, UnityAction> listeners = new Dictionary<string, UnityAction>();

    public static void AddEventListener(string name, UnityAction listener)
    {
        listeners.TryGetValue(name, out var current);
        listeners[name] = current + listener;
    }

    public static void RemoveEventListener(string name, UnityAction listener)
    {
        if (listeners.TryGetValue(name, out var current))
            listeners[name] = current - listener;
    }

    /// <summary>
    /// What the age gate sends once the player's age allows the plugins.
    /// </summary>
    public static void Broadcast(string name)
    {
        if (listeners.TryGetValue(name, out var listener))
            listener?.Invoke();
    }
}

public class KeyStoreManager : MonoBehaviour
{
    [System.Serializable]
    public class Entry
    {
        public string Id;
        public string Key;
    }

    public List<Entry> Entries = new List<Entry>();

    private static KeyStoreManager _instance;
    public static KeyStoreManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<KeyStoreManager>();
            }
            return _instance;
        }
    }

    public string GetKey(string id)
    {
        foreach (var entry in Entries)
            if (entry.Id == id)
                return entry.Key;
        return string.Empty;
    }
}
