/*
 * Spawns one player prefab and EnemiesCount enemy prefabs at random points of the location. Each
 * one is parented to this object's parent and recorded in AllPlayers, and the enemies are also
 * recorded in EnemyPlayers. The remaining public fields are tuning values that other code reads
 * through Instance. Revival puts PlayerController.Instance back at a fresh random point, refills
 * its endurance and calls its WakeUp.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fight's tuning and its fighters. They are spawned in Awake because UIController.Update
/// reads PlayerController.Instance from the first frame on.
/// </summary>
public class SpawnPlayers : MonoBehaviour
{
    private static SpawnPlayers _instance;
    public static SpawnPlayers Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SpawnPlayers>();
            }
            return _instance;
        }
    }

    public GameObject PlayerPrefab;
    public GameObject EnemyPrefab;
    public int EnemiesCount = 4;

    [Header("Stats")]
    public Strength strength = new Strength { LightAttackBase = 10, LightAttackInc = 1, HeavyAttackBase = 10, HeavyAttackInc = 1 };
    public Power power = new Power { LightDistanceBase = 10, LightDistanceInc = 1 };
    public Stamina stamina = new Stamina { StaminaBase = 100, StaminaInc = 10 };

    [Header("Endurance")]
    public float RateEnduranceToRun = 10;
    public float RateEnduranceSpendOnCarryingHeavy = 10;
    public float RateEnduranceSpendOnCarryingLight = 5;
    public float EnduranceRecoveryRate = 5;
    public float EnduranceToJump = 10;
    public float EnduranceLightAttack = 5;
    public float EnduranceHeavyAttack = 10;
    public float EnduranceThrowLight = 5;
    public float EnduranceThrowHeavy = 10;

    [Header("Damage")]
    public float EnemyLightAttack = 10;
    public float EnemyLightAttackInc = 1;
    public float EnemyHeavyAttack = 20;
    public float EnemyHeavyAttackInc = 2;
    public float EnemyThrowLight = 10;
    public float EnemyThrowLightInc = 1;
    public float EnemyThrowHeavy = 20;
    public float EnemyThrowHeavyInc = 2;

    [HideInInspector]
    public List<GameObject> AllPlayers = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> EnemyPlayers = new List<GameObject>();

    private void Awake()
    {
        // PointInLocation uses only SpawnObject's transform and Radius, so it gives a usable point
        // here even though SpawnObject's Start, which waits for the location, has not run yet.
        GameObject player = Instantiate(PlayerPrefab, SpawnObject.Instance.PointInLocation(), Quaternion.identity);
        player.transform.SetParent(transform.parent);
        // The player is added first, so AllPlayers[0] is the player and the enemies follow in
        // spawn order.
        AllPlayers.Add(player);

        for (int i = 0; i < EnemiesCount; i++)
        {
            GameObject enemy = Instantiate(EnemyPrefab, SpawnObject.Instance.PointInLocation(), Quaternion.identity);
            enemy.transform.SetParent(transform.parent);
            EnemyController controller = enemy.GetComponent<EnemyController>();
            // The skin index runs from 0 up to, but not including, the saved SkinsNumber, or the
            // number of children under Scins when none is saved. With 4 skins it is 0 to 3, and a
            // saved 0 gives 0.
            controller.SetScin(Random.Range(0, PlayerPrefs.GetInt("SkinsNumber", controller.Scins.transform.childCount)));
            AllPlayers.Add(enemy);
            EnemyPlayers.Add(enemy);
        }
    }

    /// <summary>
    /// The fallen player stands again at a new point with full endurance.
    /// </summary>
    public void Revival()
    {
        PlayerController player = PlayerController.Instance;
        player.transform.position = SpawnObject.Instance.PointInLocation();
        player.Endurance = player.MaxEndurance;
        player.WakeUp();
    }
}
