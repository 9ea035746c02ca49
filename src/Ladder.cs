using UnityEngine;

public class Ladder : MonoBehaviour, ICheckConfig
{
    public void CheckConfigAtLevelSave()
    {
        // Check Parent Surface that it is always up
        FaceFader parentSurface = transform.parent.GetComponent<FaceFader>();
        if (parentSurface != null && !parentSurface.alwaysUp)
        {
            parentSurface.alwaysUp = true;
            Debug.LogWarning("Ladder: " + DIGUtil.GetHierarchyPath(transform) + "Auto-Fixed: Parent Surface should be set to alwaysUp = true", this);
        }

        // Check Parent Surface Object is the correct Tag / GameObject name
        if (transform.parent.name != "Object")
        {
            Debug.LogWarning("Ladder: " + DIGUtil.GetHierarchyPath(transform) + "Parent Surface should be Object", this);
        }

        // Check PF Nodes for the proper orientation
        Transform pf_surface = transform.Find("Pathfinding Surface");
        if (pf_surface != null && pf_surface.childCount > 0)
        {
            // Look at each child
            for (int i = 0; i < pf_surface.childCount; i++)
            {
                Transform nodeTransform = pf_surface.GetChild(i);
                if (nodeTransform.localEulerAngles != new Vector3(90f, 180f, 0f))
                {
                    Debug.LogWarning("Ladder: " + DIGUtil.GetHierarchyPath(transform) + "PF Node Local Rotation (" + nodeTransform.localEulerAngles + ") should be set to 90f, 180f, 0f", this);
                }
            }
        }

    }

    public void CheckConfigAtRunTime()
    {
    }

}
