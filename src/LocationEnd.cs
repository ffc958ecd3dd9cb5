/*
 * Switches the object between NavMesh-driven and Rigidbody-driven movement, depending on whether
 * it is inside a trigger tagged "Location". Leaving such a trigger disables the agent and makes
 * the body non-kinematic. Entering one restores the agent and kinematic mode. Update also samples
 * the position every DeltaCheck seconds. If the object has barely moved, it re-enables the agent
 * and calls EnemyController.FindEnemy.
 */
using UnityEngine;
using UnityEngine.AI;

public class LocationEnd : MonoBehaviour
{
    public float DeltaCheck = 1;

    private Vector3 oldPosition;
    private float time;
    private NavMeshAgent navMeshAgent;
    private Rigidbody rb;

    private void Start()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    private void Update()
    {
        // Countdown timer: when it reaches zero it is reset to DeltaCheck, so the check runs about
        // once per DeltaCheck seconds (1 by default).
        time -= Time.deltaTime;
        if (time <= 0)
        {
            time = DeltaCheck;

            // Example: a move of 0.005 units since the last sample counts as stopped. That branch
            // leaves oldPosition unchanged, so later checks compare against the same sample.
            if (Vector3.Distance(transform.position, oldPosition) < 0.01f)
            {
                navMeshAgent.enabled = true;
                if (rb != null)
                    rb.isKinematic = true;

                var enemyController = GetComponent<EnemyController>();
                if (enemyController != null)
                    enemyController.FindEnemy();
            }
            else
            {
                oldPosition = transform.position;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // The agent is fetched here in case Start has not yet assigned it.
        if (navMeshAgent == null)
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
        }

        if (other.tag == "Location")
        {
            navMeshAgent.enabled = false;
            if (rb != null)
                rb.isKinematic = false;


            // Resetting the sample and the timer gives a full DeltaCheck interval of free movement
            // before the stopped check can turn the agent back on.
            oldPosition = transform.position;
            time = DeltaCheck;

        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (navMeshAgent == null)
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
        }

        if (other.tag == "Location")
        {
            navMeshAgent.enabled = true;
            if (rb != null)
                rb.isKinematic = true;

        }
    }
}
