/*
 * Logs a level-save warning saying the object carrying this component must be deleted; the runtime
 * check does nothing.
 */
using UnityEngine;

public class CubeControlInput : MonoBehaviour, ICheckConfig {
	public void CheckConfigAtLevelSave()
	{
		Debug.LogWarning ("ERROR: CubeControlInput:" + DIGUtil.GetHierarchyPath (transform) + "Need to delete the Cube Control object. Do NOT break prefabs!", this);
	}
	public void CheckConfigAtRunTime(){

	}
    
}
