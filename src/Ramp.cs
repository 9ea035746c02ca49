/*
 * At level save, forces the FaceFader on the direct parent to alwaysUp and logs a warning when it
 * had to change it.
 */
using UnityEngine;

public class Ramp : MonoBehaviour, ICheckConfig
{
    public void CheckConfigAtLevelSave()
    {
        // Checks only the immediate parent; a FaceFader higher in the hierarchy is not found.
        FaceFader parentAsFaceFader = transform.parent.GetComponent<FaceFader>();
        if (parentAsFaceFader != null && !parentAsFaceFader.alwaysUp)
        {
            parentAsFaceFader.alwaysUp = true;
            Debug.LogWarning("Ramp: " + DIGUtil.GetHierarchyPath(transform) + "Auto-fixed: Parent Surface should be set to alwaysUp = true.", this);
        }
    }

    public void CheckConfigAtRunTime() { }
}
