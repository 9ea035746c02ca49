/*
 * Hides the beacon's child mesh at startup and raises OnTrigger whenever the player enters its
 * collider; with no subscribers, nothing happens.
 */
using UnityEngine;

public class Beacon : MonoBehaviour
{
    public delegate void BeaconEvent();
    public event BeaconEvent OnTrigger;

    private MeshRenderer meshRenderer;

    void Start()
    {
        meshRenderer = gameObject.GetComponentInChildren<MeshRenderer>();
        meshRenderer.enabled = false;
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player") &&  OnTrigger != null)
        {
            OnTrigger();
        }
    }
}
