/*
 * Switch action that keeps a pathfinding node blocked while inactive and frees it when activated.
 * If no node is assigned, Start finds the nearest one and then blocks it through Deactivate.
 */
using UnityEngine;

public class PathBlocker : MonoBehaviour, ISwitchActionable
{
    public PathfindingNode blockedNode;

    private void Start()
    {
        if (blockedNode == null)
        {
            SetStartingNode();
        }
        Deactivate();
    }

    /// <summary>
    /// Overlaps a sphere on the pathfinding layer, including trigger colliders, and among several
    /// hits picks the one with the smallest squared distance. With no hits, blockedNode stays null
    /// and Activate and Deactivate do nothing.
    /// </summary>
    public void SetStartingNode(float checkDistance = 0.5f)
    {
        // find the pathfinding node that overlaps the area around the blocker.
        Collider[] colliders = Physics.OverlapSphere(transform.position, checkDistance, Constants.LAYER_MASK_PATHFINDING, QueryTriggerInteraction.Collide);
        if (colliders.Length > 0)
        {
            int targetIndex = 0;
            if (colliders.Length > 1)
            {
                float closestDist = 100000.0f;
                for (int i = 0; i < colliders.Length; i++)
                {
                    float dist = DIGUtil.DistanceSquared(transform.position, colliders[i].transform.position);
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        targetIndex = i;
                    }
                }
            }

            Collider targetCollider = colliders[targetIndex];
            // Takes the PathfindingNode on the hit collider's own object; it is null if that
            // object has none.
            blockedNode = targetCollider.gameObject.GetComponent<PathfindingNode>();
        }
    }

    public void Activate()
    {
        if (blockedNode == null)
        {
            return;
        }

        blockedNode.UnblockNode(transform);
    }

    public void Deactivate()
    {
        if (blockedNode == null)
        {
            return;
        }

        blockedNode.BlockNode(transform);
    }

    public bool ActionComplete()
    {
        return true;
    }
}
