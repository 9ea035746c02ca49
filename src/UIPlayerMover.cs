/*
 * Lets UI send the Player-tagged object's Movement to this mover's target node.
 */
using UnityEngine;

public class UIPlayerMover : PlayerAutoMover 
{
    Movement playerMovement;

    void Awake()
    {	
		playerMovement = GameObject.FindGameObjectWithTag("Player").GetComponent<Movement>();
    }

    public void MovePlayer()
    {
        playerMovement.ActivateEndNode(GetTargetNode());
    }
}
