/*
 * Finds and caches a LockController and a SessionManager on the scene object named "Cube Manager",
 * adding the component when it is missing. Both getters follow the same path: a set cache is
 * returned as is; otherwise GameObject.Find locates the object, GetComponent is tried,
 * AddComponent is the fallback with a warning, and an error is logged if still null. Null is
 * returned when "Cube Manager" is absent, and the search then repeats on every call.
 */
using UnityEngine;

public static class ElterenUtil {

	// Lock Controller
	private static LockController lockController;

	public static LockController GetLockController() {
		// Unity's overloaded null check also treats a destroyed component as null, so a stale
		// cache is looked up again.
		if (lockController == null) {
			GameObject cubeManager = GameObject.Find("Cube Manager");
			// Add LockController to CubeManager if neccessary
			if (cubeManager != null) {
				lockController = cubeManager.GetComponent<LockController>();
				if (lockController == null) {
					lockController = cubeManager.AddComponent<LockController>();
					if (lockController != null) {
						Debug.LogWarning("GetLockController: Could not Find Lock Controller on Cube Manager, but was able to add it. Please add LockController to the scene!");
					}
				}
			}
			
			// Check once more for errors
			if (lockController == null) {
				// Reached only when "Cube Manager" is absent or AddComponent failed.
				Debug.LogError("GetLockController: Could not find LockController and/or Cube Manager. Fix this error in the scene and retry. LockController is an important component.");
			}
		}
		return lockController;
	}

	// Session Manager
	private static SessionManager sessionManager;

	public static SessionManager GetSessionManager() {
		if (sessionManager == null) {
			GameObject cubeManager = GameObject.Find("Cube Manager");
			// Add SessionManager to CubeManager if neccessary
			if (cubeManager != null) {
				sessionManager = cubeManager.GetComponent<SessionManager>();
				if (sessionManager == null) {
					sessionManager = cubeManager.AddComponent<SessionManager>();
					if (sessionManager != null) {
						Debug.LogWarning("SessionManager: Could not Find SessionManager on Cube Manager, but was able to add it. Please add SessionManager to the scene!");
					}
				}
			}
			
			// Check once more for errors
			if (sessionManager == null) {
				Debug.LogError("SessionManager: Could not find SessionManager and/or Cube Manager. Fix this error in the scene and retry. SessionManager is an important component.");
			}
		}
		return sessionManager;
	}
}
