using System.Collections.Generic;
using UnityEngine;

public class Pathfinding : MonoBehaviour
{
    private PathfindingNode startNode;
    private PathfindingNode endNode;

    private bool pathFound = false;

    private List<PathfindingNode> openList = new List<PathfindingNode>();
    private HashSet<PathfindingNode> closedList = new HashSet<PathfindingNode>();
    private List<PathfindingNode> pathList = new List<PathfindingNode>();

    //properties

    public bool PathFound { get { return pathFound; } }
    public List<PathfindingNode> PathList { get { return pathList; } }
    public PathfindingNode StartNode { get { return startNode; } set { startNode = value; } }
    public PathfindingNode EndNode { get { return endNode; } set { endNode = value; } }

    public void OnDrawGizmos()
    {
        Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 0.25f);
        Gizmos.DrawSphere(transform.position, 0.5f);
    }

    public void SetStartingNode(float checkDistance = Constants.PATHFINDING_PLAYER_FIND_CURRENT_NODE_DISTANCE)
    {
        // find the pathfinding node that overlaps the area around the player.
        Collider[] colliders = Physics.OverlapSphere(transform.position, checkDistance, Constants.LAYER_MASK_PATHFINDING, QueryTriggerInteraction.Collide);
        if(colliders.Length > 0)
        {
            int targetIndex = 0;
            if(colliders.Length > 1)
            {
                float closestDist = 100000.0f;
                for (int colli = 0; colli < colliders.Length; colli++)
                {
                    float dist = DIGUtil.DistanceSquared(transform.position, colliders[colli].transform.position);
                    if(dist < closestDist)
                    {
                        closestDist = dist;
                        targetIndex = colli;
                    }
                }
            }

            Collider targetCollider = colliders[targetIndex];
            startNode = targetCollider.gameObject.GetComponent<PathfindingNode>();
        }
    }

    public void SetDestination(RaycastHit hit)
    {
        GameObject endObject = hit.transform.parent.gameObject;
        endNode = endObject.GetComponent<PathfindingNode>();
    }

    public void ClearPath()
    {
        pathFound = false;
        startNode = null;
        endNode = null;

        // clear list
        openList.Clear();
        closedList.Clear();
        pathList.Clear();
    }

    public void FindPath()
    {
        // initialize next node to closest pathfinding node
        SetStartingNode();

        pathFound = false;

        //clear list
        openList.Clear();
        closedList.Clear();
        pathList.Clear();

        // only do this if initialized
        if (startNode != null && endNode != null)
        {
            DeterminePath();
        }
    }

    private void DeterminePath()
    {
        // implementation of A*
        openList.Add(startNode); // add start node to open list
        PathfindingNode currentNode = startNode;
        // initialize
        currentNode.SetStartCosts();
        // begin while loop to find path
        // repeat loop while currentNode != endNode
        int breakoutAttempts = Constants.PATHFINDING_MAX_CHECKS;
        int attempts = 0;
        while (currentNode != null && openList.Count > 0 && !pathFound && attempts < breakoutAttempts)
        {
            attempts++;
            // remove currentNode from open list, add to closed list
            openList.Remove(currentNode);
            closedList.Add(currentNode);
            // check if we have reached the end node
            if(currentNode == endNode)
            {
                GeneratePathList();
            }
            else
            {
                // search surrounding tiles
                AddNeighborNodes(currentNode);
                // new current tile = tile with least F value in open list
                currentNode = GetLowestOpenList();
            }
        }
    }

    /// <summary>
    /// Add all existing neighbors of the node to the open list.
    /// </summary>
    /// <param name="currentNode"></param>
    private void AddNeighborNodes(PathfindingNode currentNode)
    {
        if (currentNode.GetPathNeighbors().Count > 0)
        {
            for (int i = 0; i < currentNode.GetPathNeighbors().Count; i++)
            {
                var neighborNode = currentNode.GetPathNeighbors()[i];
                if (neighborNode)
                {
                    AddNeighborNode(currentNode, neighborNode);
                }
            }
        }
    }

    private void AddNeighborNode(PathfindingNode parentNode, PathfindingNode neighborNode)
    {
        if (closedList.Contains(neighborNode))
        {
            return;
        }

        bool updated = false;
        // if TNeighbor not in open list
        if (!openList.Contains(neighborNode))
        {
            // 	Add TNeighbor to open list
            openList.Add(neighborNode);
            updated = true;
        }

        float distanceFromParent = Vector3.Distance(parentNode.transform.position, neighborNode.transform.position);
        float newAbsolute = parentNode.CostABS + distanceFromParent;
        float estimatedCost = GetEstimatedCost(neighborNode, endNode);
        if (updated || newAbsolute + estimatedCost < neighborNode.CostTotal)
        {
            neighborNode.ParentNode = parentNode;                                  // Set parent on neighbor tile
            neighborNode.CostABS = newAbsolute; // Recalculate neighbor tile F value
            neighborNode.CostEST = estimatedCost;
        }
    }

    private PathfindingNode GetLowestOpenList()
    {
        if (openList.Count > 0)
        {
            // find lowest CostTotal
            PathfindingNode lowest = openList[0];
            if (openList.Count > 1)
            {
                for (int i = 1; i < openList.Count; i++)
                {
                    if (openList[i].CostTotal < lowest.CostTotal)
                    {
                        lowest = openList[i];
                    }
                }
            }
            return lowest;
        }
        return null;
    }



    private void GeneratePathList()
    {
        pathFound = true;
        PathfindingNode parent = endNode;
        while (parent != null && parent != startNode)
        {
            pathList.Add(parent);
            parent = parent.ParentNode;
        }

		//there are scenarios where the start and end node will be the same.
		//(e.g. when you press the Move button but there's no destination set and the player slightly nudges down to the base node)
		//We still need to keep the end node in the path list so that we can properly trigger blockage and other triggers on it.
		if (pathList.Count == 0)
		{
			pathList.Add(parent);
		}
	}
	//end A*

	private float GetEstimatedCost(PathfindingNode fromNode, PathfindingNode toNode)
    {
        // this keeps the cost consistent
        return Mathf.Abs(fromNode.transform.position.x - toNode.transform.position.x)+
            Mathf.Abs(fromNode.transform.position.y - toNode.transform.position.y)+
            Mathf.Abs(fromNode.transform.position.z - toNode.transform.position.z);
    }
}
