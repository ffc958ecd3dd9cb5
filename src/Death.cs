/*
 * Handles whatever touches this object through a collision or a trigger. Trash is removed, or
 * forwarded to its main object. An enemy is killed, and counted if it lies near the player. When
 * the player touches it, the loss screen is shown. Enemy and player deaths also start a staggered
 * laugh from everyone in the spawned roster.
 */
using System.Collections;
using UnityEngine;

public class Death : MonoBehaviour
{
    /// <summary>
    /// Radius for the victim count, measured on the horizontal plane from the player. It is drawn
    /// as a green gizmo.
    /// </summary>
    public float Distance;

    [HideInInspector]
    public int MyVictims;
    [HideInInspector]
    public int myDeath;

    private static Death _instance;
    public float delayLaugh = 0.1f;
    public static Death Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<Death>();
            }

            return _instance;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, Distance);
    }

    void OnCollisionEnter(Collision collision)
    {
        death(collision.gameObject);
    }
    void OnTriggerEnter(Collider other)
    {
        death(other.gameObject);
    }


    /// <summary>
    /// Both collision and trigger contacts end up here with the touching object.
    /// </summary>
    void death(GameObject player)
    {
        Trash trash = player.GetComponent<Trash>();
        EnemyController enemy = player.GetComponent<EnemyController>();
        PlayerController controller = player.GetComponent<PlayerController>();
        Trash.Child child = player.GetComponent<Trash.Child>();

        // A Trash.Child sends the handling to its parent Trash.
        if (child != null)
        {
            trash = child.parent;
        }

        // Trash takes this branch only if the object is neither enemy nor player. A set MainObject
        // is resolved recursively through this same method.
        if (trash != null && enemy == null && controller == null)
        {
            if(trash.MainObject != null)
            {
                death(trash.MainObject);
            }
            else
            { 
                trash.Death();
            }
        }
        else if (enemy != null)
        {
            // The enemy's height is replaced with the player's, so only horizontal separation is
            // compared with Distance.
            Vector3 v = enemy.gameObject.transform.position;
            v.y = PlayerController.Instance.gameObject.transform.position.y;

            if (Vector3.Distance(PlayerController.Instance.gameObject.transform.position, v) < Distance)
            {
                if (SpawnPlayers.Instance.AllPlayers.Contains(player))
                {
                    MyVictims++;
                    Debug.Log(MyVictims);
                }
            }

            enemy.Death();
            StartCoroutine(Laugh());

            // With no enemies left, the UI is hidden and the player's win animation plays.
            if(SpawnPlayers.Instance.EnemyPlayers.Count == 0)
            {
                UIController.Instance.HideUI();
                PlayerController.Instance.WinAnimation();
            }
            
        }
        else if (controller != null)
        {
            StartCoroutine(Laugh());
            SoundManager.Instance.Death();

            // The flag passed is true only when myDeath is zero and both ad checks return true.
            UIController.Instance.YouLose(myDeath == 0 && FakeManager.Instance.Ads && Admanager.Instance.IsAdsEnabled());

        }
    }

    /// <summary>
    /// Iterates the roster in order, waiting delayLaugh seconds after each laugh. An entry with
    /// neither controller plays nothing but still waits.
    /// </summary>
    IEnumerator Laugh()
    {
        for (int i = 0; i < SpawnPlayers.Instance.AllPlayers.Count; i++)
        {
            PlayerController controller = SpawnPlayers.Instance.AllPlayers[i].GetComponent<PlayerController>();
            EnemyController enemy = SpawnPlayers.Instance.AllPlayers[i].GetComponent<EnemyController>();

            if(controller != null)
            {
                controller.PlayLaugh();
            }
            else if(enemy != null)
            {
                enemy.PlayLaugh();
            }
            
            yield return new WaitForSeconds(delayLaugh);
        }
    }
}
