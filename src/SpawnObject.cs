using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the throwable objects once the location is loaded and replaces each one that despawns.
/// </summary>
public class SpawnObject : MonoBehaviour
{
    private static SpawnObject _instance;
    public static SpawnObject Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SpawnObject>();
            }
            return _instance;
        }
    }

    public GameObject[] Objects;
    public int Count = 5;
    public float Radius = 10;
    // An object of at least half of this mass is heavy.
    public float MaxWeight = 10;

    private List<GameObject> spawnedObjects = new List<GameObject>();

    private void Start()
    {
        StartCoroutine(WaitLocation());
    }

    IEnumerator WaitLocation()
    {
        while (!LocationsManager.Instance.LoactionIsLoad)
        {
            yield return null;
        }
        for (int i = 0; i < Count; i++)
        {
            Spawn();
        }
    }

    void Spawn()
    {
        GameObject obj = Instantiate(Objects[Random.Range(0, Objects.Length)], PointInLocation(), Quaternion.identity);
        obj.transform.SetParent(transform.parent);
        spawnedObjects.Add(obj);
    }

    /// <summary>
    /// A random point within Radius of this object, at its height.
    /// </summary>
    public Vector3 PointInLocation()
    {
        Vector2 point = Random.insideUnitCircle;
        return new Vector3(transform.position.x + point.x * Radius, transform.position.y, transform.position.z + point.y * Radius);
    }

    public void DespawnObject(GameObject obj)
    {
        spawnedObjects.Remove(obj);
        Spawn();
    }
}
