/*
 * Supplies the node a selection should target. A PlayerAutoMover found under the grandparent takes
 * priority; otherwise the serialized selectableNode is returned.
 */
using UnityEngine;

public class PathfindingInputController : MonoBehaviour, ICheckConfig
{
    [SerializeField]
    private PathfindingNode selectableNode;

    private PlayerAutoMover autoMover;

    private void Awake()
    {
        // Requires this object to have a parent and a grandparent.
        autoMover = transform.parent.parent.GetComponentInChildren<PlayerAutoMover>();
    }


    //Begin CheckConfig functions

    public void CheckConfigAtLevelSave()
    {
        if (selectableNode == null)
        {
            // Only the level-save check warns; the runtime check does nothing.
            Debug.LogWarning("PathfindingInputController: " + DIGUtil.GetHierarchyPath(transform) + "Selectable node is NOT configured.", gameObject);
        }
    }

    public void CheckConfigAtRunTime()
    {
    }

    //End CheckConfig functions

    public PathfindingNode GetNodeSelection()
    {
        if (autoMover != null)
        {
            return autoMover.GetTargetNode();
        }
        return selectableNode;
    }
}
