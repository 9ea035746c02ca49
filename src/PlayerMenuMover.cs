/*
 * Maps each menu to a pathfinding node taken from the serialized PlayerTriggers, then moves the
 * Player-tagged object's Movement toward that node. SetPlayerPosition hands the node and its
 * rotation straight to Movement and, when a Cube Manager exists, starts turning the world to match
 * the player's new rotation. MovePlayer only activates the node as the end node.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerMenuMover : MonoBehaviour {

    [SerializeField] private PlayerTrigger[] menuTriggers;

    private Dictionary<MainMenu.MenusEnum, PathfindingNode> playerMovers;
    private Movement playerMovement;
    private WorldFlip worldFlip;

    private void Awake() {
        playerMovers = new Dictionary<MainMenu.MenusEnum, PathfindingNode>();
        for (int i = 0; i < menuTriggers.Length; i++) {
            // The first trigger listed for a menu wins; later triggers for the same menu are
            // ignored.
            if (!playerMovers.ContainsKey(menuTriggers[i].menu)) { // Don't add duplicates
                playerMovers.Add(menuTriggers[i].menu, menuTriggers[i].node);
            }
        }
        playerMovement = GameObject.FindGameObjectWithTag("Player").GetComponent<Movement>();

        GameObject cubeManager = GameObject.Find("Cube Manager");
        if (cubeManager != null) {
            worldFlip = cubeManager.GetComponent<WorldFlip>();
        }
    }

    public PathfindingNode GetNode(MainMenu.MenusEnum menu)
    {
        // A menu with no mapped node throws KeyNotFoundException from the dictionary indexer, as
        // do the two methods below.
        return playerMovers[menu];
    }

    public void SetPlayerPosition(MainMenu.MenusEnum menu)
    {
        PathfindingNode node = playerMovers[menu];
        playerMovement.SetStartStopPathfindingNode(node, node.transform.rotation, false);
        if (worldFlip != null) {
            worldFlip.StartRotatingWorld(playerMovement.transform.rotation);
        }
    }

    public void MovePlayer(MainMenu.MenusEnum menu)
    {
        playerMovement.ActivateEndNode(playerMovers[menu]);
    }
}
