// Stand-in for the Unity engine's navigation (UnityEngine.AI) and the AI Navigation package
// (Unity.AI.Navigation), written for this project. The agent walks straight to its destination
// on the ground plane; there is no real nav mesh. Not the engine's or the package's code.
using UnityEngine;
using UnityEngine.AI;

namespace UnityEngine.AI
{
    public class NavMeshData : Object { }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }

        public bool SetDestination(Vector3 p_target)
        {
            if (!enabled) return false;
            destination = p_target;
            hasPath = true;
            return true;
        }

        /// <summary>Each frame: straight toward the destination at its speed, facing that way.</summary>
        private void Update()
        {
            if (!hasPath) return;
            Vector3 l_offset = destination - transform.position;
            l_offset.y = 0;
            float l_step = speed * Time.deltaTime;
            if (l_offset.magnitude <= l_step)
            {
                transform.position += l_offset;
                hasPath = false;
                return;
            }
            transform.rotation = Quaternion.LookRotation(l_offset);
            transform.position += l_offset.normalized * l_step;
        }
    }
}

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : Behaviour
    {
        public NavMeshData navMeshData { get; private set; }
        public void BuildNavMesh() => navMeshData = new NavMeshData();
    }
}
