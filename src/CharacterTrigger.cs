/*
 * A one-shot trigger: on the first Player-tagged entry, it activates or deactivates each listed
 * character through the PlayerManager and sends each one to the pathfinding node at the same
 * index. Configuration checks warn when no characters are listed, when the two arrays differ in
 * length, or when a listed character is missing from the PlayerManager.
 */
using UnityEngine;

public class CharacterTrigger : MonoBehaviour, ICheckConfig
{
    public TriggerType triggerType;
    public GameObject[] playerCharacters;
    public PathfindingNode[] pathfindingNodes;

    private PlayerManager playerManager;

    private bool triggered; // only one character needs to trigger on A and D

    private void Start()
    {
        // Expects a Cube Manager with a PlayerManager in the scene; the trigger's own mesh serves
        // only as a marker.
        playerManager = GameObject.Find("Cube Manager").GetComponent<PlayerManager>();

        GetComponent<MeshRenderer>().enabled = false;
    }

    public void CheckConfigAtLevelSave()
    {
        if (playerCharacters.Length == 0)
        {
            Debug.LogWarning("CharacterTrigger:" + DIGUtil.GetHierarchyPath(transform) + "Please configure at least one Player Character", this);
        }

        if (playerCharacters.Length != pathfindingNodes.Length)
        {
            Debug.LogWarning("CharacterTrigger:" + DIGUtil.GetHierarchyPath(transform) + "Array size for Player Characters and Pathfinding Nodes must be the same (PF node slots may be null)", this);
        }
    }

    public void CheckConfigAtRunTime()
    {
        if (playerCharacters.Length > 0)
        {
            for (int i = 0; i < playerCharacters.Length; ++i)
            {
                GameObject player = playerCharacters[i];
                bool foundPlayer = false;
                // Reference comparison against every PlayerManager entry; a miss only logs a
                // warning.
                for (int j = 0; j < playerManager.playerGameObjects.Length; ++j)
                {
                    if (player == playerManager.playerGameObjects[j])
                    {
                        foundPlayer = true;
                        break;
                    }
                }

                if (!foundPlayer)
                {
                    Debug.LogWarning("CharacterTrigger:" + DIGUtil.GetHierarchyPath(transform) + "PlayerCharacter " + player.name + " needs to be configured in Player Manager", this);
                }
            }
        }
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            if (triggered)
            {
                return;
            }
            // Set before any work, so later entries by any player are ignored for the rest of this
            // object's life.
            triggered = true;
            if (playerCharacters.Length > 0)
            {
                for (int i = 0; i < playerCharacters.Length; i++)
                {
                    if (triggerType == TriggerType.Activate)
                    {
                        playerManager.ActivatePlayer(playerCharacters[i]);
                    }
                    else
                    {
                        playerManager.DeactivatePlayer(playerCharacters[i]);
                    }

                    // Nodes pair with characters by index. A shorter array, a null slot or a
                    // character without Movement simply skips the move.
                    if (pathfindingNodes != null && i < pathfindingNodes.Length && pathfindingNodes[i] != null)
                    {
                        Movement movement = playerCharacters[i].GetComponent<Movement>();
                        if (movement)
                        {
                            movement.ActivateEndNode(pathfindingNodes[i]);
                        }
                    }
                }
            }
        }
    }

    public enum TriggerType
    {
        Activate,
        Deactivate
    };
}
