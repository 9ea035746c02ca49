/*
 * At level save, logs this component's hierarchy path with a removal notice; the runtime check
 * does nothing.
 */
using UnityEngine;

/*
 * DEPRECATED
 */

public class GemAnimate : MonoBehaviour, ICheckConfig
{
	public void CheckConfigAtLevelSave()
	{
		Debug.Log("GemAnimate: " + DIGUtil.GetHierarchyPath(transform) + 
			"This component should be removed", this);
	}

	public void CheckConfigAtRunTime()
	{
	}

}
