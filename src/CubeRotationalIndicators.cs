/*
 * Shows or hides a cube face's spin and rotate indicator meshes to match what its parent cube
 * allows, and plays a styled particle burst when that visibility changes. Awake finds both meshes,
 * the parent cube's CubeRotationControl and particle system, the face fader, lock controller and
 * focus camera, and hooks UpdateIndicators to OnCubeChanged. Start runs a first update after a
 * short frame delay. Each update picks the visible mesh from cover, lock and allowed rotation, and
 * on any change restarts DisplayChangeParticles, which waits before StartChangeParticles shapes,
 * tints and replays the burst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Controller for Cube Rotation Indicators
// Spins and Changes transparency depending on cube.
// These can be instantiated and destxroyed as well as enabled and disable

[ExecuteInEditMode]
public class CubeRotationalIndicators : MonoBehaviour, ICheckConfig {
	private CubeRotationControl cubeRotationalControl;

	private Renderer indicatorSpinRenderer;
	private MeshRenderer indicatorSpinMeshRenderer;
	private Renderer indicatorRotationRenderer;
	private MeshRenderer indicatorRotationMeshRenderer;

	public Transform indicatorParticlePrefab;
	private ParticleSystem indicatorParticleSystem;
	private ParticleSystem.ShapeModule indicatorParticleSystemShape;
	public IndicatorStyle indicatorStyle;
	private Material indicatorParticleSystemMaterial;

	private FaceFader faceFader;
	private LockController lockController;

	private FocusCamera focusCamera;

	private bool isInit = true;

	public enum IndicatorStyle {
		Forest,
		Cave,
		Castle,
		Desert
	}

	/// <summary>
	/// Frames during which the cover test is skipped; Start waits this plus one frame, so with 2
	/// the first update comes three frames later.
	/// </summary>
	private static int DELAY_BLOCK_CHECK_FRAMES = 2;


	void Awake() {
		// spin and rotate indicator Renders
		indicatorSpinRenderer = transform.Find("indicator spin mesh").gameObject.GetComponent<Renderer>();
		indicatorSpinMeshRenderer = indicatorSpinRenderer.GetComponent<MeshRenderer>();
		indicatorRotationRenderer = transform.Find("indicator rotate mesh").gameObject.GetComponent<Renderer>();
		indicatorRotationMeshRenderer = indicatorRotationRenderer.GetComponent<MeshRenderer>();

		// cube
		Transform cube = DIGUtil.FindParentWithName(transform, "Cube");
		if(cube != null) {
			cubeRotationalControl = cube.GetComponent<CubeRotationControl>();
			// Whenever a parent Cube is found, its CubeChangeParticles child replaces any
			// inspector-assigned particle prefab.
			indicatorParticlePrefab = cube.Find("CubeChangeParticles");
		}

		// particles
		if(indicatorParticlePrefab != null) {
			indicatorParticleSystem = indicatorParticlePrefab.GetComponent<ParticleSystem>();

			if(Application.isPlaying) {
				// The material is fetched only in play mode, which is why StartChangeParticles
				// tints it only when playing.
				indicatorParticleSystemMaterial = indicatorParticleSystem.GetComponent<Renderer>().material;
			}

			// StartChangeParticles later points emission at the visible indicator mesh through
			// this stored shape module.
			indicatorParticleSystemShape = indicatorParticleSystem.shape;
		}

		// faceFader
		faceFader = DIGUtil.GetParentFaceFader(transform);

		// camera
		lockController = ElterenUtil.GetLockController();

		GameObject focusGO = GameObject.Find("Camera Focus");
		if(focusGO != null) {
			focusCamera = focusGO.GetComponent<FocusCamera>();
		}

		if(cubeRotationalControl != null) {
			cubeRotationalControl.OnCubeChanged += UpdateIndicators;
		}

		isInit = true;
	}

	private void OnEnable() {
		if(isInit && cubeRotationalControl != null) {
			// Awake has subscribed already before the first OnEnable: subscribe once only
			cubeRotationalControl.OnCubeChanged -= UpdateIndicators;
			cubeRotationalControl.OnCubeChanged += UpdateIndicators;
		}
	}

	private void OnDisable() {
		if(isInit && cubeRotationalControl != null) {
			cubeRotationalControl.OnCubeChanged -= UpdateIndicators;
		}
	}

	public void Start() {
		StartCoroutine(DelayInitialIndicatorCheck());
	}

	private IEnumerator DelayInitialIndicatorCheck() {
		// ensure that block is initialzed
		for(int i = 0; i < DELAY_BLOCK_CHECK_FRAMES + 1; i++) {
			yield return null;
		}

		UpdateIndicators();
	}

	//---------------------------------------------------------------------
	// ICheckConfig methods
	//---------------------------------------------------------------------
	public void CheckConfigAtLevelSave() {
		// Warns at level save when the indicator's direct parent is not named Terrain.
		if(transform.parent.name != "Terrain") {
			Debug.LogWarning("CubeRotationalIndicators:" +
							 DIGUtil.GetHierarchyPath(transform) +
							 "Parent is not Terrain. Please fix", this);
		}
	}

	public void CheckConfigAtRunTime() {
		if(indicatorParticlePrefab == null) {
			DIGUtil.LogWarning("CubeRotationalIndicators:" +
							   DIGUtil.GetHierarchyPath(transform) +
							   "Could not Find Particle System. Please dirty and re-save scene");
		}
		if(focusCamera == null) {
			DIGUtil.LogWarning("CubeRotationalIndicators:" +
							   DIGUtil.GetHierarchyPath(transform) +
							   "Could not Find Focus Camera. This is most likely fatal.");
		}
	}

	//---------------------------------------------------------------------
	// Core Methods
	//---------------------------------------------------------------------
	private void UpdateIndicators() {
		// Both flags are saved before being recomputed, so a burst fires only if at least one mesh
		// actually changed state; repeated events with no visible change stay silent.
		if(cubeRotationalControl != null) {
			bool initSpin = indicatorSpinRenderer.enabled;
			bool initRotation = indicatorRotationRenderer.enabled;

			// Check if block is covered, in which indicators are off
			bool blockCovered = false;
			RaycastHit hit;
			// The line runs from one unit below to one unit above the face along its local up,
			// using layer mask 32; any hit counts as covered.
			if(Time.frameCount > DELAY_BLOCK_CHECK_FRAMES &&
			   Physics.Linecast(transform.position - transform.up,
								transform.position + transform.up,
								out hit, Constants.LAYER_MASK_UI)) {
				blockCovered = true;
			}

			// Check if block is Locked
			if(blockCovered ||
			   cubeRotationalControl.rotationAllowed == CubeRotationControl.RotationAllowed.None ||
			   cubeRotationalControl.RotationLocked) {
				// No Rotation allowed, so neither are on
				indicatorSpinRenderer.enabled = false;
				indicatorRotationRenderer.enabled = false;
			} else if(cubeRotationalControl.rotationAllowed == CubeRotationControl.RotationAllowed.Spin) {
				// Spin Only Block
				indicatorRotationRenderer.enabled = false;
				// We are showing sping indicator, but we still need to to see if the block is parallel to sping axis
				if(DIGUtil.AreVectorsParallel(cubeRotationalControl.SpinAxisVector, transform.up)) {
					indicatorSpinRenderer.enabled = true;
				} else {
					indicatorSpinRenderer.enabled = false;
				}
			} else if(cubeRotationalControl.rotationAllowed == CubeRotationControl.RotationAllowed.All) {
				// Standard Cube, Rotate Axis Only
				indicatorSpinRenderer.enabled = false;
				indicatorRotationRenderer.enabled = true;
			}

			// Check if indicators should be showing particles and if so if particles already going
			if(initSpin != indicatorSpinRenderer.enabled ||
			   initRotation != indicatorRotationRenderer.enabled) {
				// Cancels any pending particle wait, and the initial delay coroutine if it is
				// still running, so only the newest change plays a burst.
				StopAllCoroutines();
				StartCoroutine(DisplayChangeParticles());
			}
		}
	}

	private IEnumerator DisplayChangeParticles() {
		// wait for at least one frame so that the clearing of the indicators that occurs in the rotate happens
		yield return null;

		// wait for lock and for camera focus to be done
		while(lockController.IsLocked && (focusCamera == null || !focusCamera.IsFocusReady)) {
			yield return null;
		}

		StartChangeParticles();
	}


	private void StartChangeParticles() {
		// No burst without a particle system or face fader, or when the face is not up.
		if(indicatorParticleSystem != null &&
		   faceFader != null &&
		   faceFader.IsFaceUp) {
			bool isOn = false;
			if(indicatorSpinRenderer.enabled) {
				// Emission follows the mesh that is now visible; if both are hidden, isOn stays
				// false and nothing plays.
				indicatorParticleSystemShape.meshRenderer = indicatorSpinMeshRenderer;
				isOn = true;
			} else if(indicatorRotationRenderer.enabled) {
				indicatorParticleSystemShape.meshRenderer = indicatorRotationMeshRenderer;
				isOn = true;
			}

			if(isOn) {
				// set particle color based on style (Terrain)
				// Note: this makes it so all indicator use the same color which should be acceptable
				if(Application.isPlaying) {
					// The color is the IndicatorParticleColors singleton entry matching
					// indicatorStyle.
					if(indicatorStyle == IndicatorStyle.Forest) {
						indicatorParticleSystemMaterial.color = IndicatorParticleColors.Instance.forestColor;
					} else if(indicatorStyle == IndicatorStyle.Cave) {
						indicatorParticleSystemMaterial.color = IndicatorParticleColors.Instance.caveColor;
					} else if(indicatorStyle == IndicatorStyle.Castle) {
						indicatorParticleSystemMaterial.color = IndicatorParticleColors.Instance.castleColor;
					} else if(indicatorStyle == IndicatorStyle.Desert) {
						indicatorParticleSystemMaterial.color = IndicatorParticleColors.Instance.desertColor;
					}
				}

				// Stopping first makes Play restart the burst even if a previous one is still
				// running.
				indicatorParticleSystem.Stop();
				indicatorParticleSystem.Play();
			}
		}
	}
}
