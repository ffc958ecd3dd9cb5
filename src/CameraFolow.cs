/*
 * Each frame, moves this object to the root position of the object carrying PlayerController,
 * searching for it until found.
 */
using UnityEngine;
public class CameraFolow: MonoBehaviour
{
    private GameObject Player;

    void Update()
    {
        if (Player == null)
        {
            Player = GameObject.FindObjectOfType<PlayerController>().gameObject;
        }
        else
        {
            transform.position = Player.transform.root.position;
        }
    }
}
