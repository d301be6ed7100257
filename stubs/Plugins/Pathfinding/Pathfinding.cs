// Stand-in for the A* Pathfinding Project (namespace Pathfinding): a point graph whose nodes are the GameObjects under
// its root transform (the map's path nodes), each linked to every other node within maxDistance (0: no limit).
// AstarPath.Scan rebuilds it from the scene as it is now; paths are real shortest paths (A* over the links, Euclidean
// costs) from the node nearest the start to the node nearest the end. Seeker and AIPath move an object along them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public abstract class GraphNode
    {
        public Vector3 position;
        public bool Walkable = true;
        public readonly List<GraphNode> connections = new List<GraphNode>();
        public readonly List<float> connectionCosts = new List<float>();
    }

    public class PointNode : GraphNode
    {
        public GameObject gameObject;
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 position;
    }

    [Serializable]   // saved with the AstarPath component (its root), as the graph settings are
    public class PointGraph
    {
        public Transform root;
        public float maxDistance;
        public List<PointNode> nodes = new List<PointNode>();

        public void Scan()
        {
            nodes.Clear();
            if (root == null) return;
            Collect(root);
            // Every pair of nodes within maxDistance is linked both ways, with its straight-line
            // distance as the cost and no line-of-sight test. The library's point graph can
            // raycast between nodes to leave out links that colliders block.
            for (int i = 0; i < nodes.Count; i++)
                for (int j = i + 1; j < nodes.Count; j++)
                {
                    float d = Vector3.Distance(nodes[i].position, nodes[j].position);
                    if (maxDistance > 0f && d > maxDistance) continue;
                    Link(nodes[i], nodes[j], d);
                    Link(nodes[j], nodes[i], d);
                }
        }

        private void Collect(Transform parent)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (!child.gameObject.activeInHierarchy) continue;
                nodes.Add(new PointNode { gameObject = child.gameObject, position = child.position });
                Collect(child);
            }
        }

        private static void Link(GraphNode a, GraphNode b, float cost)
        {
            a.connections.Add(b);
            a.connectionCosts.Add(cost);
        }

        public NNInfo GetNearest(Vector3 position)
        {
            PointNode best = null;
            float bestDistance = float.MaxValue;
            foreach (PointNode node in nodes)
            {
                float d = Vector3.Distance(node.position, position);
                if (node.Walkable && d < bestDistance) { best = node; bestDistance = d; }
            }
            return new NNInfo { node = best, position = best != null ? best.position : position };
        }
    }

    [Serializable]
    public class AstarData
    {
        public PointGraph pointGraph = new PointGraph();
    }

    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<GraphNode> path = new List<GraphNode>();
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
        public string errorLog = "";
        public OnPathDelegate callback;

        public float GetTotalLength()
        {
            float length = 0f;
            for (int i = 1; i < vectorPath.Count; i++) length += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
            return length;
        }
    }

    public class ABPath : Path
    {
        public Vector3 startPoint, endPoint;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            return new ABPath { startPoint = start, endPoint = end, callback = callback };
        }

        // A* from the node nearest the start to the node nearest the end; the vector path runs from the start point
        // through the nodes to the end point.
        internal void Calculate(PointGraph graph)
        {
            GraphNode start = graph.GetNearest(startPoint).node, goal = graph.GetNearest(endPoint).node;
            if (start == null || goal == null) { error = true; errorLog = "No nodes in the graph (scan it first)"; return; }
            var cost = new Dictionary<GraphNode, float> { [start] = 0f };
            var from = new Dictionary<GraphNode, GraphNode>();
            var closed = new HashSet<GraphNode>();
            var open = new List<GraphNode> { start };
            while (open.Count > 0)
            {
                int bestIndex = 0;
                for (int i = 1; i < open.Count; i++)
                    if (cost[open[i]] + Vector3.Distance(open[i].position, goal.position) < cost[open[bestIndex]] + Vector3.Distance(open[bestIndex].position, goal.position))
                        bestIndex = i;
                GraphNode current = open[bestIndex];
                open.RemoveAt(bestIndex);
                if (current == goal) break;
                closed.Add(current);
                for (int i = 0; i < current.connections.Count; i++)
                {
                    GraphNode next = current.connections[i];
                    if (!next.Walkable || closed.Contains(next)) continue;
                    float c = cost[current] + current.connectionCosts[i];
                    if (cost.TryGetValue(next, out float old) && old <= c) continue;
                    cost[next] = c;
                    from[next] = current;
                    if (!open.Contains(next)) open.Add(next);
                }
            }
            if (!cost.ContainsKey(goal)) { error = true; errorLog = "No path between the nearest nodes"; return; }
            for (GraphNode n = goal; n != null; n = from.TryGetValue(n, out GraphNode prev) ? prev : null) path.Insert(0, n);
            vectorPath.Add(startPoint);
            foreach (GraphNode n in path) vectorPath.Add(n.position);
            vectorPath.Add(endPoint);
        }
    }

    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            ABPath p = ABPath.Construct(start, end, callback);
            AstarPath.StartPath(p);
            return p;
        }
    }

    // Moves its object along the path to `destination` at maxSpeed while canMove; SearchPath asks for a new path.
    public class AIPath : MonoBehaviour
    {
        public Vector3 destination;
        public bool canMove = true;
        public float maxSpeed = 1f;
        public float endReachedDistance = 0.2f;
        public bool reachedEndOfPath { get; private set; }
        public bool hasPath => path != null && !path.error;

        protected Path path;
        private int nextWaypoint;

        /// <summary>
        /// Paths are only searched when this is called, because Update never searches again. The
        /// library's AIPath also searches again on its own at intervals.
        /// </summary>
        public virtual void SearchPath()
        {
            ABPath p = ABPath.Construct(transform.position, destination, OnPathComplete);
            AstarPath.StartPath(p);
        }

        protected virtual void OnPathComplete(Path p)
        {
            path = p;
            nextWaypoint = 0;
            reachedEndOfPath = p.error;
        }

        public virtual void OnTargetReached() { }

        protected virtual void Update()
        {
            if (!canMove || !hasPath || reachedEndOfPath) return;
            float step = maxSpeed * Time.deltaTime;
            while (step > 0f && nextWaypoint < path.vectorPath.Count)
            {
                Vector3 target = path.vectorPath[nextWaypoint];
                float d = Vector3.Distance(transform.position, target);
                // The object moves in a straight line to each waypoint at full maxSpeed, without
                // the acceleration, rotation or gravity of the library's AIPath.
                if (d > step) { transform.position += (target - transform.position) * (step / d); step = 0f; }
                else { transform.position = target; step -= d; nextWaypoint++; }
            }
            if (nextWaypoint >= path.vectorPath.Count || Vector3.Distance(transform.position, destination) <= endReachedDistance)
            {
                reachedEndOfPath = true;
                OnTargetReached();
            }
        }
    }
}

// The scene's pathfinding manager (global namespace, as in the A* Pathfinding Project).
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;
    public Pathfinding.AstarData data = new Pathfinding.AstarData();

    private void Awake()
    {
        active = this;
    }

    public void Scan()
    {
        active = this;
        data.pointGraph.Scan();
    }

    // Paths are calculated at once; the path's callback runs before this returns.
    public static void StartPath(Pathfinding.Path p)
    {
        // The A* Pathfinding Project queues paths and runs their callbacks in a later frame, not
        // before StartPath returns.
        if (active == null) { p.error = true; p.errorLog = "No AstarPath in the scene"; }
        else if (p is Pathfinding.ABPath ab) ab.Calculate(active.data.pointGraph);
        p.callback?.Invoke(p);
    }
}
