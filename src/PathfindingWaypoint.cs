/*
 * At Start, caches the node chosen by a PathfindingInputController found under its parent. Its
 * config checks do nothing.
 */
using UnityEngine;

public class PathfindingWaypoint : MonoBehaviour, ICheckConfig 
{
    public PathfindingNode TargetNode { get; private set; }

    void Start()
    {
        TargetNode = transform.parent.GetComponentInChildren<PathfindingInputController>().GetNodeSelection();
    }

    public void CheckConfigAtLevelSave()
    {
    }

    public void CheckConfigAtRunTime()
    {
    }
}
