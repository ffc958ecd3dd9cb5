/*
 * Throwable debris that slows players and enemies it hits while isUse is true. Once it rests
 * against Location-tagged objects, it sends a random free enemy to fetch it and starts a despawn
 * countdown. Awake attaches a Child relay to every child rigidbody, so hits on any part feed the
 * same LocationCollisions counter and slow-down logic. SetChildCollision turns that counter into
 * the isUse flag: any count above zero clears isUse and restarts Find. Find keeps picking random
 * enemies each frame until one is free.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Trash : MonoBehaviour
{
    public enum Weight
    {
        InHand,
        OverHead
    };
    public Weight weight;
    
    [HideInInspector]
    public bool isUse = true; // свободен или нет

    [HideInInspector] public GameObject Master;

    /// <summary>
    /// Seconds left before Death. It only decreases while isUse is false and is never restored
    /// here, so time adds up across separate resting periods.
    /// </summary>
    [HideInInspector] public float DespawnTime = 10;

    /// <summary>
    /// Enemy currently sent by Find to fetch this object, or null.
    /// </summary>
    private GameObject bot;

    /// <summary>
    /// Relay added by Awake to each child rigidbody. It sends Location contacts to the counter and
    /// every other contact to PlayerColllision, and does nothing while the parent is disabled.
    /// </summary>
    public class Child : MonoBehaviour
    {
        [HideInInspector]
        public Trash parent;

        private void OnCollisionEnter(Collision collision)
        {
            if (!parent.isActiveAndEnabled)
                return;

            if (collision.gameObject.tag == "Location")
            {
                parent.SetChildCollision(+1);
            }
            else
            {
                parent.PlayerColllision(collision.gameObject);
            }
        }

        private void OnCollisionExit(Collision collision)
        {
            if (!parent.isActiveAndEnabled)
                return;
        
            if (collision.gameObject.tag == "Location")
            {
                parent.SetChildCollision(-1);
            }
        }
    }
    
    /// <summary>
    /// Objects already slowed through PlayerColllision. The list is emptied on every counter
    /// change, so the same object can be slowed again after the next Location contact change.
    /// </summary>
    List<GameObject> collisionList = new List<GameObject>();
    private int LocationCollisions;//Кол-во столкновений с стенами, ящиками, препятствиями.
    /// <summary>
    /// When set, OnEnable starts a fetch at once, Death does nothing, the fetcher walks to
    /// MainObject instead of this object, and PlayerColllision drops Master before slowing.
    /// </summary>
    public GameObject MainObject;

    void Awake ()
    {
        // The search includes inactive children. The root rigidbody is skipped because this
        // component already receives its collisions directly.
        Rigidbody[] allChildren = GetComponentsInChildren<Rigidbody>(true);
        foreach (var child in allChildren)
        {
            if (child.gameObject != gameObject)
            {
                Child childcoll = child.gameObject.AddComponent<Child>();
                childcoll.parent = this;
            }
        }
    }

    void Start ()
    {
        
    }

    void OnEnable()
    {
        // Without MainObject, the object stays in use on enable and only starts a search once it
        // touches Location.
        if (MainObject != null)
        {
            isUse = false;
            LocationCollisions = 0;    
            
            StartCoroutine(Find());
        }
        
    }

    void OnDisable()
    {
        if (bot != null)
        {
            bot.GetComponent<EnemyController>().StopMoveToTrash();
            bot = null;
        }
    }

    private void Update()
    {
        if (!isUse)
        {
            DespawnTime -= Time.deltaTime;
            if (DespawnTime <= 0)
            {
                Death();
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!isActiveAndEnabled)
            return;
        
        if (collision.gameObject.tag == "Location")
        {
            SetChildCollision(+1);
        }

        // Root-level hits slow the target on every contact, without the collisionList check that
        // PlayerColllision applies.
        if (collision.gameObject.tag == "Enemy")
        {
            bool isHeavy = false;
            // Example: with MaxWeight 10, a mass of 5 or more counts as heavy.
            if (GetComponent<Rigidbody>().mass >= SpawnObject.Instance.MaxWeight/2)
            {
                isHeavy = true;
            }

            if(isUse)
                collision.gameObject.GetComponent<EnemyController>().SlowDown(isHeavy, Master);
        }

        if (collision.gameObject.tag == "Player")
        {
            bool isHeavy = false;
            if (GetComponent<Rigidbody>().mass >= SpawnObject.Instance.MaxWeight/2)
            {
                isHeavy = true;
            }
            
            if(isUse)
                collision.gameObject.GetComponent<PlayerController>().SlowDown(isHeavy, Master);
        }
    }

    IEnumerator Find()
    {
        var isDone = false;

        if (bot != null)
        {
            bot.GetComponent<EnemyController>().StopMoveToTrash();
            bot = null;
        }
        
        // Retries once per frame until an enemy with an empty hand that is not already fetching is
        // found.
        while (!isDone)
        {
            if (SpawnPlayers.Instance.EnemyPlayers.Count <= 0)
            {
                // This also stops every other coroutine on this component, not just this search.
                StopAllCoroutines();
                yield break;
            }
            
            bot = SpawnPlayers.Instance.EnemyPlayers[Random.Range(0, SpawnPlayers.Instance.EnemyPlayers.Count)];
            if(bot != null && !bot.GetComponent<EnemyController>().hand.isHave() && !bot.GetComponent<EnemyController>().isMoveToTrash)//неподходят те бота которые имеют яшик в руке или движатся к мусору.
            {
                if (bot.GetComponent<EnemyController>().hand.isHave())
                {
                    bot.GetComponent<EnemyController>().Throw();
                }

                isDone = true;
                // Loose debris is fetched directly; with MainObject set, the bot goes to that
                // object instead.
                if (MainObject == null)
                {
                    bot.GetComponent<EnemyController>().MoveToTrash(gameObject);    
                }
                else
                {
                    bot.GetComponent<EnemyController>().MoveToTrash(MainObject);  
                }
          
            }
            else
            {
                bot = null;
            }
            yield return null;
        }
    }
    
    private void OnCollisionExit(Collision collision)
    {
        if (!isActiveAndEnabled)
            return;
        
        if (collision.gameObject.tag == "Location")
        {
            SetChildCollision(-1);
        }
    }

    public void Death()
    {
        // Because Update calls Death every frame once the timer runs out, debris with MainObject
        // stays alive at zero time.
        if (MainObject != null)
            return;
        
        if (bot != null)
        {
            // Only a bot chasing this object as TargetEnemy is retargeted here. Destroy later
            // triggers OnDisable, which stops the bot's fetch.
            if (bot.GetComponent<EnemyController>().TargetEnemy == gameObject)
            {
                bot.GetComponent<EnemyController>().TargetEnemy = null;
                bot.GetComponent<EnemyController>().FindEnemy();
            }
        }
        
        Destroy(gameObject);
        // Destroy takes effect at the end of the frame, so gameObject is still a valid reference
        // for DespawnObject.
        SpawnObject.Instance.DespawnObject(gameObject);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public void ClearColl()
    {
        // Subtracting the whole count brings it to zero, which sets isUse back to true without
        // starting a search.
        SetChildCollision(-LocationCollisions);
    }

    public void SetChildCollision(int count)
    {
        collisionList.Clear();
        
        LocationCollisions += count;

        // Every positive count change starts the fetch search over.
        if (LocationCollisions > 0)
        {
            isUse = false;
            
            // Stopping first leaves only one Find running, and Find itself releases the previously
            // chosen bot.
            StopAllCoroutines();
            StartCoroutine(Find());
        }    
        else
        {
            isUse = true;
        }

        // Example: with a count of 1, two exits give -1, so isUse becomes true and the counter is
        // clamped to 0; one later entry gives 1 again.
        if (LocationCollisions < 0)
        {
            LocationCollisions = 0;
        }
    }

    public void PlayerColllision(GameObject other)
    {
        // Each object is handled once until the next counter change empties the list.
        if (!collisionList.Contains(other))
        {
            collisionList.Add(other);
            if (other.tag == "Enemy")
            {
                bool isHeavy = false;
                if (GetComponent<Rigidbody>().mass >= SpawnObject.Instance.MaxWeight/2)
                {
                    isHeavy = true;
                }

            if(isUse)
            {
                // Master is cleared for good, not only for this call, so later root-level hits
                // also pass null.
                if(MainObject != null)
                    Master = null;
                
                other.GetComponent<EnemyController>().SlowDown(isHeavy, Master);
            }
                

            }

            if (other.tag == "Player")
            {
                bool isHeavy = false;
                if (GetComponent<Rigidbody>().mass >= SpawnObject.Instance.MaxWeight/2)
                {
                    isHeavy = true;
                }
                

            if(isUse)
            {
                if(MainObject != null)
                    Master = null;
                
                other.GetComponent<PlayerController>().SlowDown(isHeavy, Master);
            }

            }
        }
    }
}
