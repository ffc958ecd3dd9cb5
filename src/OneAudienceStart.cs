/*
 * Reads an app key in Awake and, only when one is found, subscribes to a broadcast event that
 * later initialises the plugin component with that key. Static calls reach the component through a
 * lazily found or created instance, and each call discards any exception it throws.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class OneAudienceStart : MonoBehaviour
{
    private static OneAudienceUnity oa_Instance;
    private string appKey = string.Empty;

    /// <summary>
    /// On first use, finds an existing component in the scene or creates a new GameObject that
    /// holds one.
    /// </summary>
    private static OneAudienceUnity Instance
    {
        get
        {
            if (oa_Instance == null)
            {
                oa_Instance = FindObjectOfType<OneAudienceUnity>();
                if (oa_Instance == null)
                {
                    GameObject go = new GameObject("OneAudience");
                    oa_Instance = go.AddComponent<OneAudienceUnity>();
                }
            }
            return oa_Instance;
        }
    }

    void Awake()
    {
        appKey = KeyStoreManager.Instance.GetKey("Vtjw4878441ujN4722zOkJJXOBzFu");

        if (string.IsNullOrEmpty(appKey))
        {
            return;
        }
        
        // Removing before adding keeps a repeated Awake from registering StartPlugin twice.
        WaitAgeRestrictionAgeIsNotDependentBroadcastReceiver.RemoveEventListener("StartAgeDependentPlugins", new UnityAction(StartPlugin));
        WaitAgeRestrictionAgeIsNotDependentBroadcastReceiver.AddEventListener("StartAgeDependentPlugins", new UnityAction(StartPlugin));

        // Replaces the cached instance with this object's own component; if none is attached, the
        // getter searches again on next use.
        oa_Instance = GetComponent<OneAudienceUnity>();
    }

    public static void OptOut()
    {
        try
        {
            Instance.optout();
        }catch
        {
        }
    }
    
    public static void SetEmailAddress(string userEmail)
    {
        try
        {
            Instance.setEmailAddress(userEmail);
        }catch
        {
        }
    }
    
    private void StartPlugin()
    {
        if (string.IsNullOrEmpty(appKey))
        {
            return;
        }
        
        try{
            Instance.init(appKey);
        }
        catch
        {
        }
    }
}
