using UnityEngine;

public class WaterObject : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
}
