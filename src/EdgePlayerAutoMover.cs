/*
 * Chooses a target for the active player between this mover's default node and the friendly
 * mover's default node. It runs the player's Pathfinding to each node and compares how many nodes
 * each path has.
 */
using UnityEngine;

public class EdgePlayerAutoMover : PlayerAutoMover
{
    public EdgePlayerAutoMover friendlyAutoMover;

    private PlayerManager playerManager;

    private void Awake()
    {
        playerManager = GameObject.FindObjectOfType<PlayerManager>();
    }

    public override PathfindingNode GetTargetNode()
    {
        var pathfinding = playerManager.GetActivePlayer().GetComponent<Pathfinding>();
        var target1 = DefaultTargetNode;
        var target2 = friendlyAutoMover.DefaultTargetNode;

		pathfinding.EndNode = target1;
		pathfinding.FindPath ();

		var path1Length = -1;
		if (pathfinding.PathFound)
		{
			path1Length = pathfinding.PathList.Count;
		}

		pathfinding.EndNode = target2;
		pathfinding.FindPath ();

		var path2Length = -1;
		if (pathfinding.PathFound)
		{
			path2Length = pathfinding.PathList.Count;
		}

		// A target with no path counts as -1, so the other target wins. Ties, including both being
		// unreachable, go to the friendly target. The player's Pathfinding is left holding the
		// second search's end node and path.
		return path1Length > path2Length ? target1 : target2;
    }
}
