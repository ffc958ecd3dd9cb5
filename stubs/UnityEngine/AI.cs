// Stand-in for the Unity engine's navigation: an agent walks straight to its destination; there is
// no baked mesh.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        Vector3 destination;
        bool hasPath;

        public Vector3 velocity { get; set; }
        public bool isOnNavMesh => isActiveAndEnabled;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            destination = target;
            hasPath = true;
            return true;
        }

        public void Move(Vector3 offset)
        {
            if (isOnNavMesh)
                transform.position += new Vector3(offset.x, 0, offset.z);
        }

        internal override void OnEnabledChanged()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        internal void Step(float dt)
        {
            velocity = Vector3.zero;
            if (!isOnNavMesh || isStopped || !hasPath || dt <= 0)
                return;
            Vector3 to = destination - transform.position;
            to.y = 0;
            float distance = to.magnitude;
            if (distance <= stoppingDistance)
                return;
            Vector3 direction = to / distance;
            // The agent moves at full speed from its first step and faces the direction at once,
            // unlike Unity's agent, which speeds up by acceleration and turns at angularSpeed.
            float step = Mathf.Min(speed * dt, distance - stoppingDistance);
            transform.position += direction * step;
            transform.rotation = Quaternion.LookRotation(direction);
            velocity = direction * (step / dt);
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return false;
        }
    }
}
