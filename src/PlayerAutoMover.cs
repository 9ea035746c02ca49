/*
 * Holds a serialized target node. GetTargetNode returns it, and because it is virtual, subclasses
 * can pick another node.
 */
using UnityEngine;

public class PlayerAutoMover : MonoBehaviour
{
    [SerializeField]
    PathfindingNode targetNode;

    public PathfindingNode DefaultTargetNode
    {
        get
        {
            return targetNode;
        }
    }

    public virtual PathfindingNode GetTargetNode()
    {
        return targetNode;
    }
}
