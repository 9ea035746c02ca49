/*
 * Keeps the player characters, which one receives input, and their selection icons. SetupPlayers
 * runs from Start: it deactivates every player, creates each icon and activates index 0. Icon
 * clicks reach FocusPlayer, which swaps the active player and rotates the world if the new
 * player's surface points too far from World Up. Player scripts call ActivatePlayer and
 * DeactivatePlayer to show or remove icons. Every method reads activeIndex, and slot 0 serves as
 * the default when a lookup fails.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    [Header("First player must be the Princess")]
    public GameObject[] playerGameObjects;
    private InputManagerV2[] playerInputManagers;
    private PlayerIcon[] playerIcons;

    private int activeIndex;

    private WorldFlip worldFlip;
    private Transform worldUpTransform;

    private LockController lockController;
    private float playerSwappedTime;

    void Start()
    {
        SetupPlayers();

        worldFlip = GetComponent<WorldFlip>();
        worldUpTransform = GameObject.Find("World Up").transform;

        lockController = ElterenUtil.GetLockController();
    }

    private void SetupPlayers()
    {
        // Falls back to every object tagged Player, in the order Unity returns them.
        if (playerGameObjects == null || playerGameObjects.Length == 0 || playerGameObjects[0] == null)
        {
            playerGameObjects = GameObject.FindGameObjectsWithTag("Player");
            Debug.LogWarning("PlayerManager: Please configure Player Game Objects!");
        }

        if (playerGameObjects.Length != GameObject.FindGameObjectsWithTag("Player").Length)
        {
            Debug.LogWarning("PlayerManager: Number of Configured Player Game Objects (" + playerGameObjects.Length + 
                ") does not match number in Scene (" + GameObject.FindGameObjectsWithTag("Player").Length + ")!");
        }

        playerInputManagers = new InputManagerV2[playerGameObjects.Length];
        playerIcons = new PlayerIcon[playerGameObjects.Length];

        // disable all at start and get components
        for (int i = 0; i < playerGameObjects.Length; i++)
        {
            // Untagged entries leave null slots in both arrays, and later code checks for these.
            if (playerGameObjects[i].CompareTag("Player"))
            {
                playerInputManagers[i] =  playerGameObjects[i].GetComponent<InputManagerV2>();
                playerInputManagers[i].IsActivePlayer = false;

                playerIcons[i] = playerInputManagers[i].GetComponent<PlayerIcon>();
                playerIcons[i].CreatePlayerIcon();
            }
            else
            {
                Debug.LogWarning("PlayerManager: " + playerGameObjects[i] + " is NOT tagged as player. Please check configuration");
            }
        }

        // start at index 0
        activeIndex = 0;
        if (playerInputManagers[activeIndex] != null)
        {
            playerInputManagers[activeIndex].IsActivePlayer = true;
            playerInputManagers[activeIndex].SetActivePlayer();

            // The starting player's icon is moved off-screen and hidden.
            playerIcons[activeIndex].HideIcon();
        }
    }

    // this is for the camera
    public GameObject GetActivePlayer()
    {
        if (activeIndex < playerGameObjects.Length)
        {
            return playerGameObjects[activeIndex];
        }
        
        return null;
    }

    /// <summary>
    /// Returns 0 when the object is null or not listed, so an unknown object maps to the first
    /// player.
    /// </summary>
    private int GetSelectedPlayerIndex(GameObject targetPlayerGO)
    {
        int targetPlayerIndex = 0;

        if (targetPlayerGO != null && playerGameObjects != null)
        {            
            // search playerGameObjects for targetPlayerGO
            for (int i = 0; i < playerGameObjects.Length; i++)
            {
                if (playerGameObjects[i] == targetPlayerGO)
                {
                    targetPlayerIndex = i;
                    break;
                }
            }
        }

        return targetPlayerIndex;
    }

    /// <summary>
    /// Compares the up axis of the active player's surface with World Up. A wall gives a dot of 0
    /// and a ceiling gives -1. Any value below WORLD_ROTATE_DOT_THRESHOLD starts an animated
    /// rotation to that surface.
    /// </summary>
    public void CheckWorldUp()
    {
        Transform activeSurfaceTransform = playerInputManagers[activeIndex].PlayerSurfaceTransform;

        float dotUp = Vector3.Dot(activeSurfaceTransform.up, worldUpTransform.up);
        if (dotUp < Constants.WORLD_ROTATE_DOT_THRESHOLD)
        {
            worldFlip.StartRotatingWorld(activeSurfaceTransform.rotation);
        }
    }

    /// <summary>
    /// Raycasts down onto the flooring layer from a point MOVEMENT_SURFACE_RAY_RISE_DISTANCE above
    /// the active player. It uses the same threshold as CheckWorldUp but sets the rotation at once.
    /// </summary>
    public void SetStartingWorldUp()
    {
        RaycastHit hit;
        Transform activePlayerTransform = playerInputManagers[activeIndex].transform;

        Vector3 hitPos = activePlayerTransform.position + Constants.MOVEMENT_SURFACE_RAY_RISE_DISTANCE * activePlayerTransform.up;
        if (Physics.Raycast(hitPos, -activePlayerTransform.up, out hit, Constants.MOVEMENT_SURFACE_RAY_DISTANCE, Constants.LAYER_MASK_MOVEMENT /* Flooring */))
        {
            Transform activeSurfaceTransform = hit.collider.transform;
            float dotUp = Vector3.Dot(activeSurfaceTransform.up, worldUpTransform.up);
            if (dotUp < Constants.WORLD_ROTATE_DOT_THRESHOLD)
            {
                worldFlip.SetWorldRotation(activeSurfaceTransform.rotation);
            }
        }
    }

    /// <summary>
    /// Uses realtimeSinceStartup, which time scaling does not affect. With a 0.5 s lockout and a
    /// swap at 10.0 s, the next swap is accepted only after 10.5 s. Selecting the player that is
    /// already active does nothing.
    /// </summary>
    public void FocusPlayer(GameObject targetPlayerGO)
    {
        // fixes chained tutorial dialog button click through
        if (playerSwappedTime + Constants.PLAYER_ICON_SELECTED_LOCKOUT_DURATION < Time.realtimeSinceStartup)
        {
            if (!lockController.IsLocked)
            {
                if (playerInputManagers.Length > 0 && playerInputManagers[0] != null)
                {
                    int targetPlayerIndex = GetSelectedPlayerIndex(targetPlayerGO);

                    if (targetPlayerIndex != activeIndex)
                    {
                        playerSwappedTime = Time.realtimeSinceStartup;
                        ActivatePlayerIndex(targetPlayerIndex);
                    }
                }
            }
        
        }
    }

    /// <summary>
    /// activeIndex must change before CheckWorldUp, which reads the new player's surface.
    /// </summary>
    private void ActivatePlayerIndex(int targetPlayerIndex)
    {
        if (playerInputManagers[activeIndex] != null)
        {
            playerInputManagers[activeIndex].IsActivePlayer = false;
            playerIcons[activeIndex].DeactivatePlayerIcon();
        }

        activeIndex = targetPlayerIndex;

        if (playerInputManagers[activeIndex] != null)
        {
            playerInputManagers[activeIndex].SetActivePlayer();
            playerIcons[activeIndex].ActivatePlayerIcon();
        }

        CheckWorldUp();
    }

    private int GetActiveIconCount()
    {
        int activePlayers = 0;
        for (int i = 0; i < playerIcons.Length; i++)
        {
            if (playerIcons[i] != null && playerIcons[i].IsActive)
            {
                activePlayers++;
            }
        }

        return activePlayers;
    }

    // Called from Player script
    public void ActivatePlayer(GameObject targetPlayerGO)
    {
        // If no icon is shown yet, player 0's icon appears first and player 0 becomes active. Then
        // the target's icon slides in, which does nothing if it is already active. For example,
        // the first call for player 1 leaves icons 0 and 1 active.
        int totalActiveIcons = GetActiveIconCount();
        if (totalActiveIcons == 0)
        {
            if (playerIcons[0] != null)
            {
                activeIndex = 0;
                playerIcons[0].AddPlayerIcon();
                playerIcons[0].SetAsActive();
                playerInputManagers[0].SetActivePlayer();
            }
        }

        int targetPlayerIndex = GetSelectedPlayerIndex(targetPlayerGO);
        playerIcons[targetPlayerIndex].AddPlayerIcon();
    }

    // Called from Player script
    public void DeactivatePlayer(GameObject targetPlayerGO)
    {
        // Removes the target's icon. If only one icon remains and it is player 0's, that icon is
        // removed too, and control returns to player 0 with the others inactive. For example, with
        // icons 0 and 2 active, deactivating 2 leaves no icon shown and player 0 in control.
        int targetPlayerIndex = GetSelectedPlayerIndex(targetPlayerGO);
        playerIcons[targetPlayerIndex].RemovePlayerIcon();

        int totalActiveIcons = GetActiveIconCount();

        if (totalActiveIcons == 1)
        {
            if (playerIcons[0] != null)
            {
                if (playerIcons[0].IsActive)
                {
                    playerIcons[0].RemovePlayerIcon();

                    activeIndex = 0;
                    if (playerInputManagers.Length > 1)
                    {
                        for (int i = 1; i < playerInputManagers.Length; i++)
                        {
                            playerInputManagers[i].IsActivePlayer = false;
                        }
                        playerInputManagers[0].SetActivePlayer();
                    }
                }
            }
        }
    }
}
