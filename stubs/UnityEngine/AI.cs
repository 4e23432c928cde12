// Stand-in for the Unity engine: a plain NavMesh. A point is on the mesh when a collider lies within
// the agent's height below it; agents walk straight and stop on an off-mesh link at a step.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public sealed class NavMeshPath
    {
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct OffMeshLinkData
    {
        public Vector3 endPos { get; internal set; }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        Vector3 target;
        bool moving;

        public float speed { get; set; } = 3.5f;
        public float height { get; set; } = 2;
        public float radius { get; set; } = 0.5f;
        public bool isOnOffMeshLink { get; private set; }
        public OffMeshLinkData currentOffMeshLinkData { get; private set; }

        public Vector3 destination { get => target; set => SetDestination(value); }

        /// <summary>A disabled agent does nothing.</summary>
        public bool SetDestination(Vector3 target)
        {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            this.target = target;
            moving = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            moving = isOnOffMeshLink = false;
            return true;
        }

        public void CompleteOffMeshLink() => isOnOffMeshLink = false;

        /// <summary>A copy keeps the settings, not the walk in progress.</summary>
        internal override Component Copy()
        {
            var copy = (NavMeshAgent)base.Copy();
            copy.moving = copy.isOnOffMeshLink = false;
            return copy;
        }

        internal override void EnabledChanged()
        {
            if (!enabled) moving = isOnOffMeshLink = false;
        }

        /// <summary>Invalid off the mesh; partial when the straight line crosses a carving obstacle.</summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!Ground(targetPosition + Vector3.up * 0.01f, height + 0.01f, out _))
            {
                path.status = NavMeshPathStatus.PathInvalid;
                return false;
            }
            Vector3 from = transform.position + Vector3.up * radius, to = targetPosition + Vector3.up * radius;
            path.status = NavMeshPathStatus.PathComplete;
            foreach (GameObject go in Engine.objects)
                if (go.GetComponent<NavMeshObstacle>() is NavMeshObstacle o && o.enabled && o.carving && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider col && col.Live && col.RayTest(from, (to - from).normalized, out float t, out _) && t <= (to - from).magnitude)
                            path.status = NavMeshPathStatus.PathPartial;
            return true;
        }

        /// <summary>The height of the first solid collider below the point, within the distance.</summary>
        bool Ground(Vector3 from, float distance, out float y)
        {
            List<RaycastHit> hits = Physics.Cast(from, Vector3.down, distance, Physics.DefaultRaycastLayers,
                c => c.isTrigger || c.gameObject == gameObject);
            y = hits.Count > 0 ? hits[0].point.y : 0;
            return hits.Count > 0;
        }

        internal static void StepAll()
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.GetComponent<NavMeshAgent>() is NavMeshAgent agent && agent.enabled && go.activeInHierarchy) agent.Step();
        }

        /// <summary>Walks straight toward the destination on the ground; a step of over half a unit, or no ground, is an off-mesh link.</summary>
        void Step()
        {
            if (!moving || isOnOffMeshLink) return;
            Vector3 position = transform.position;
            Vector3 flat = new Vector3(target.x - position.x, 0, target.z - position.z);
            float left = flat.magnitude, step = speed * Time.deltaTime;
            Vector3 next = left <= step ? new Vector3(target.x, position.y, target.z) : position + flat / left * step;
            bool here = Ground(position + Vector3.up * height, height * 2, out float groundHere);
            bool there = Ground(next + Vector3.up * height, height * 2, out float groundThere);
            if (!there || (here && Math.Abs(groundThere - groundHere) > 0.5f))
            {
                isOnOffMeshLink = true;
                currentOffMeshLinkData = new OffMeshLinkData { endPos = target };
                return;
            }
            next.y = groundThere;
            transform.position = next;
            if (left <= step) moving = false;
        }
    }
}
