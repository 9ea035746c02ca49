/*
 * A one-shot checkpoint that commits session state the first time a player enters it. Start
 * gathers the child glow rings, the SessionManager on "Cube Manager" and the CubeActionBroker
 * instance ID on the same object. The first Player-tagged entry clears isReady, fades the rings,
 * commits with that ID and plays a sound, and later entries are ignored. Restore reapplies a saved
 * activated or unactivated state.
 */
using UnityEngine;

public class SessionCheckpoint : MonoBehaviour, ICheckConfig
{
    private SessionManager sessionManager;
    private SessionCheckpointGlow[] glowRings;
    /// <summary>
    /// Stays -1 when no CubeActionBroker is present, which CheckConfigAtRunTime reports.
    /// </summary>
    private int cabInstanceID = -1;
    /// <summary>
    /// Latch that lets Commit run at most once per checkpoint.
    /// </summary>
    private bool isReady = true;

    private void Start()
    {
        glowRings = GetComponentsInChildren<SessionCheckpointGlow>();

        GameObject cubeManager = GameObject.Find("Cube Manager");
        if (cubeManager != null)
        {
            sessionManager = cubeManager.GetComponent<SessionManager>();
        }

        CubeActionBroker cab = this.gameObject.GetComponent<CubeActionBroker>();
        if (cab != null)
        {
            cabInstanceID = cab.cabInstanceID;
        }
    }

    public void CheckConfigAtLevelSave()
    {
        FaceFader parentFaceFader = DIGUtil.GetParentFaceFader(transform);
        if (parentFaceFader != null && !parentFaceFader.alwaysUp)
        {
            parentFaceFader.alwaysUp = true;
            Debug.LogWarning("SessionCheckpoint: " + DIGUtil.GetHierarchyPath(transform) + "Auto-Fixed: Parent Surface should be set to alwaysUp = true", this);
        }
    }

    public void CheckConfigAtRunTime()
    {
        if (sessionManager == null)
        {
            Debug.LogWarning("SessionCheckpoint:" + DIGUtil.GetHierarchyPath(transform) + "Could not find SessionManager on Cube Manager", this);
        }

        if (cabInstanceID == -1)
        {
            Debug.LogWarning("SessionCheckpoint:" + DIGUtil.GetHierarchyPath(transform) + "CAB Instance ID is not initalized. Please ensure a CAB is present on this object.", this);
        }
    }

    private void OnEnable()
    {
        // OnEnable can run before Start has filled glowRings, which is why RestartGlowRings
        // accepts a null array.
        RestartGlowRings();
    }

    private void RestartGlowRings()
    {
        if (glowRings != null && glowRings.Length > 0)
        {
            for (int i = 0; i < glowRings.Length; i++)
            {
                glowRings[i].RestartGlow();
            }
        }
    }

    private void DisableGlowRings()
    {
        if (glowRings != null && glowRings.Length > 0)
        {
            for (int i = 0; i < glowRings.Length; i++)
            {
                // Clearing each ring's flag makes its coroutine leave the pulse loop and fade out
                // instead of stopping abruptly.
                glowRings[i].isReady = false;
            }
        }
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (isReady && collider.CompareTag("Player"))
        {
            isReady = false;
            DisableGlowRings();
            // Commit receives cabInstanceID, which is -1 if no CubeActionBroker was found.
            sessionManager.Commit(cabInstanceID);
            SFXManager.PlaySound("firebreak");
        }
    }

    /// <summary>
    /// Passing true mirrors a commit without calling SessionManager. Passing false only restarts
    /// the rings, and each ring pulses only if its own isReady is still true.
    /// </summary>
    public void Restore(bool activated)
    {
        if (activated)
        {
            isReady = false;
            DisableGlowRings();
        }
        else
        {
            RestartGlowRings();
        }
    }
}
