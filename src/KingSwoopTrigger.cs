/*
 * An invisible trigger volume. The first time a Player-tagged collider enters it, it sends the
 * scene's flying king on a swoop. After a delay, it activates the CubeActionBroker on the same
 * object. isActivated makes it fire once, and Restore can set that flag from saved state.
 */
using System.Collections;
using UnityEngine;

public class KingSwoopTrigger : MonoBehaviour, ICheckConfig
{
    private CubeActionBroker cubeActionBroker;

    public GameObject swoopTarget;
    public GameObject swoopOrigin;
    public GameObject swoopExit;

    private KingFlight kingFlight;
    private bool isActivated;
    private float cabDelaySeconds = 1f;

    private void Awake()
    {
        GameObject griffonMount = GameObject.Find("Griffon");
        // The delay becomes the king's swoopDuration, the length of the inbound leg, so activation
        // lands as the king reaches its target; without a king it stays 1 second.
        if (griffonMount)
        {
            kingFlight = griffonMount.GetComponentInParent<KingFlight>();
        }
        if (kingFlight)
        {
            cabDelaySeconds = kingFlight.swoopDuration;
        }

        cubeActionBroker = gameObject.GetComponent<CubeActionBroker>();

        // Turn off rendering of the actual box itself
        MeshRenderer rend = gameObject.GetComponent<MeshRenderer>();
        rend.enabled = false;
    }

    public void CheckConfigAtLevelSave()
    {
        if (swoopTarget == null)
        {
            Debug.LogWarning("Swoop Trigger: " + DIGUtil.GetHierarchyPath(transform) + "Please set the SwoopTarget for the King.", this);
        }
        if (swoopOrigin == null)
        {
            Debug.LogWarning("Swoop Trigger: " + DIGUtil.GetHierarchyPath(transform) + "Please set the SwoopOrigin for the King.", this);
        }
        if (swoopExit == null)
        {
            Debug.LogWarning("Swoop Trigger: " + DIGUtil.GetHierarchyPath(transform) + "Please set the SwoopExit for the King.", this);
        }
    }

    public void CheckConfigAtRunTime()
    {
        if (kingFlight == null)
        {
            Debug.LogWarning("Swoop Trigger: " + DIGUtil.GetHierarchyPath(transform) + "Unable to find a flying king in the scene, make sure it exists in the scene", this);
        }
    }

    public void Restore(bool activated)
    {
        // Setting true keeps an already fired trigger from swooping again.
        isActivated = activated;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!isActivated && collider.gameObject.CompareTag("Player"))
        {
            kingFlight.SwoopAt(swoopTarget, swoopOrigin, swoopExit);

            StartCoroutine(DelayCabActivation());

            isActivated = true;
        } 
    }

    IEnumerator DelayCabActivation()
    {
        // With swoopDuration 1, activation happens one second after entry.
        yield return new WaitForSeconds(cabDelaySeconds);

        cubeActionBroker.Activate();
    }
}
