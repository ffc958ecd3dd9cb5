/*
 * Keeps the ragdoll limbs of the current skin from drifting away from the bodies they are jointed
 * to. Start takes the skin from EnemyController, or from PlayerController if there is no enemy
 * component, and pairs each CharacterJoint's transform with its connected body's transform and its
 * starting local position. Update then snaps any limb that has drifted back to that stored local
 * position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StuntmanGameController : MonoBehaviour
{
    List<Rigidbody> allRigidbodies;
    Dictionary<Transform, Transform> allBodyDist;
    Dictionary<Transform, Vector3> defaultLocalPositions;
    Rigidbody head;
    [HideInInspector]
    public float maxVelocity;

    float oneSecJetPack;

    void Start()
    {
        var enemyComp = GetComponent<EnemyController>();
        var player = GetComponent<PlayerController>();

        GameObject curentSkin = null;

        if (enemyComp != null)
        {
            curentSkin = enemyComp.CurentScin;
        }
        else if (player != null)
        {
            curentSkin = player.CurentScin;
        }

        allRigidbodies = curentSkin.GetComponentsInChildren<Rigidbody>().ToList();
        List<CharacterJoint> allJoints = new List<CharacterJoint>();

        allRigidbodies.ForEach(rb =>
        {
            var j = rb.GetComponent<CharacterJoint>();

            if (j != null)
            {
                allJoints.Add(j);
            }
        });

        allBodyDist = new Dictionary<Transform, Transform>();
        defaultLocalPositions = new Dictionary<Transform, Vector3>();

        allJoints.ForEach(j =>
        {
            allBodyDist.Add(j.transform, j.connectedBody.transform);
            defaultLocalPositions.Add(j.transform, j.transform.localPosition);
        });
    }

    void Update()
    {
        foreach (var key in allBodyDist.Keys)
        {
            // Distance is measured in world space between the two transforms; beyond 1 unit the
            // limb is reset.
            if (Vector3.Distance(key.position, allBodyDist[key].position) > 1)
            {
                key.localPosition = defaultLocalPositions[key];
            }
        }
    }
}
