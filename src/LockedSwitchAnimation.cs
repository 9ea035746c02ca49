/*
 * Switch action that hides the lock mesh and plays unlock particles. Deactivation shows the mesh
 * again, and it always reports complete, so chained callers never wait on it.
 */
using UnityEngine;

public class LockedSwitchAnimation : MonoBehaviour, ISwitchActionable
{
    [SerializeField]
    private MeshRenderer lockRenderer;

    [SerializeField]
    private ParticleSystem unlockParticleSystem;

    public void Activate()
    {
        lockRenderer.enabled = false;
        unlockParticleSystem.Play();
    }

    public void Deactivate()
    {
        lockRenderer.enabled = true;
    }

    public bool ActionComplete()
    {
        return true;
    }
}
