/*
 * Plays its particle effect when a Player-tagged collider enters the trigger, and destroys its
 * object 5000 seconds later.
 */
using UnityEngine;

public class FireBreakAnimate : MonoBehaviour {

	public ParticleSystem particleEffect;
	private float playStart;

	void Start () {
		particleEffect.Stop ();
		Debug.Log ("FireBreakAnimate:" + DIGUtil.GetHierarchyPath(transform) + ". This is a DEBUG class and should be removed.");
	}
	
	void Update () {
		// playStart stays zero until a trigger, so this also fires at Time.time 5000 without one.
		if (Time.time - playStart >= 5000) {
			Destroy (gameObject);
		}
	}

	void OnTriggerEnter (Collider c) {
		if (c.gameObject.transform.tag == "Player") {
			particleEffect.Play ();
			playStart = Time.time;
		}
	}
}
