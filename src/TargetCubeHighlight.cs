using UnityEngine;

public class TargetCubeHighlight : MonoBehaviour {
    // Use this for initialization
	void Start () {
	}
}
