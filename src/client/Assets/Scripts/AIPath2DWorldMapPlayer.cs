using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

// The party's marker on the world map (and the invisible marker that measures distances between cities):
// finds a path to the "TargetPos" object over the map's path nodes, tells EventManager when the path is
// known, and, while canMove, walks it; the party's marker arrives at its destination at the end.
public class AIPath2DWorldMapPlayer : AIPath
{
    [System.NonSerialized]
    public TravelDestinationObj Destination;   // set at run time by the destination travelled to
    public List<Vector3> CurrentPath = new List<Vector3>();
    public List<GraphNode> CurrentNodePath = new List<GraphNode>();

    private bool mPathFound;

    public float speed
    {
        get { return maxSpeed; }
        set { maxSpeed = value; }
    }

    private void Awake()
    {
        canMove = false;
    }

    public void TrySearchPath()
    {
        GameObject target = GameObject.Find("TargetPos");
        if (target != null)
        {
            destination = target.transform.position;
        }
        SearchPath();
    }

    protected override void OnPathComplete(Path p)
    {
        base.OnPathComplete(p);
        CurrentPath = new List<Vector3>(p.vectorPath);
        CurrentNodePath = new List<GraphNode>(p.path);
        // as with a real path search, the result is announced on a later frame
        mPathFound = true;
    }

    protected override void Update()
    {
        if (mPathFound)
        {
            mPathFound = false;
            EventManager.Instance.TriggerPathfindingComplete();
        }
        base.Update();
    }

    public override void OnTargetReached()
    {
        if (canMove && WorldInfo.Instance.PlayerMapIconTransform == transform)
        {
            canMove = false;
            WorldInfo.Instance.WorldMap.ArrivedAtDestination();
        }
    }
}
