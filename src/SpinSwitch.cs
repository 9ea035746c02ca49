/*
 * Turns a switch on or off each time its parent cube finishes a rotation. It then drives the
 * CubeActionBroker components on the same object, either all at once or one at a time in chainId
 * order. Awake caches the CubeRotationControl found on an ancestor named "Cube", the lock
 * controller, the face fader and the gem, then builds the gem's property block and a particle
 * system. UpdateParticlesActive picks one of three looks for the gem and particles, and a single
 * coroutine fades to it over two seconds. Separately, the gem slides between its rest position and
 * an offset position. OnEnable subscribes to rotation and face events, and OnDisable removes the
 * same handlers.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CubeActionBroker))]
[RequireComponent(typeof(Animator))]
public class SpinSwitch : SwitchEventBase, ICheckConfig
{
	/// <summary>
	/// When set, Activate ignores calls once the switch is on, and the first activation sets the
	/// cube's rotationAllowed to None so it can no longer spin.
	/// </summary>
	public bool isOneUse;
	/// <summary>
	/// When true, brokers run one after another with player control locked; when false, all of them
	/// fire in the same frame.
	/// </summary>
	public bool chainActions;

	private CubeRotationControl rotationControl;
	private CubeActionBroker[] cubeActionBrokers;
	private LockController lockController;
    private Animator animator;
    private bool spinLocked;

    public GameObject particlePrefab;
    private ParticleSystem switchParticleSystem;
    private ParticleSystem.EmissionModule switchParticleSystemEM;
    private ParticleSystem.MainModule switchParticleSystemMain;
    private FaceFader parentFaceFader;
    private Transform gemTransform;
    private Vector3 gemOnPosition;
    private Vector3 gemOffPosition;
    /// <summary>
    /// Local offset added to the gem's authored local position; e.g. a rest position of (0, 0.1, 0)
    /// with offset (0, 0.2, 0) gives an on position of (0, 0.3, 0).
    /// </summary>
    public Vector3 gemOnPositionOffset;
    /// <summary>
    /// Holds the running visual fade so UpdateParticlesActive can stop it before starting another;
    /// two fades would otherwise write the same emission and particle values each frame.
    /// </summary>
    private Coroutine changeSwitchCR;
    private MeshRenderer gemMeshRenderer;
    private MeshRenderer houseMeshRenderer;
    private MaterialPropertyBlock materialPropertyBlock;

    /// <summary>
    /// gemTransform must be found before SetupGemMaterial and SetupSwitchParticles, which both read
    /// it and its parent. rotationControl must be set here because OnEnable, which runs before
    /// Start, subscribes to its events.
    /// </summary>
    private void Awake()
	{
		cubeActionBrokers = gameObject.GetComponents<CubeActionBroker>();
        animator = GetComponent<Animator>();
        lockController = ElterenUtil.GetLockController();
        parentFaceFader = DIGUtil.GetParentFaceFader(transform);
        SetParentRotationControl();
        gemTransform = DIGUtil.FindChildWithTag(transform, "Gem");
        SetupGemMaterial();
        SetupSwitchParticles();
	}

	private void Start()
	{
		// Starts off, sorts brokers so chained runs follow chainId, then syncs the visuals and the
		// animator's active flag with the cube's rotation lock.
		isActivated = false;
		SortBrokersById();
        UpdateParticlesActive();
        animator.SetBool(Constants.ANIMATION_VAR_ACTIVE, !rotationControl.RotationLocked);
    }

    private void SetupSwitchParticles()
    {
        // The particle object is created under the gem's parent, moved to the centre of the gem
        // renderer's world bounds, and left stopped until UpdateParticlesActive decides whether it
        // plays.
        GameObject go = Instantiate(particlePrefab, transform.position, Quaternion.identity, gemTransform.parent);
        go.transform.position = gemTransform.GetComponent<Renderer>().bounds.center;
        switchParticleSystem = go.GetComponent<ParticleSystem>();
        switchParticleSystem.Stop();

        //Set color of particles
        Color.RGBToHSV(Color, out float H, out float S, out float V);
        // Forcing value to 1 keeps the switch colour's hue and saturation at full brightness; e.g.
        // a dark red (0.5, 0, 0) gives H 0, S 1, V 0.5, which becomes (1, 0, 0).
        V = 1f;
        Color newColor = Color.HSVToRGB(H, S, V);
        newColor.a = 1f;

        switchParticleSystem.GetComponent<Renderer>().material.color = newColor;

        // The emission and main modules are cached so the fade coroutine can change them later; 10
        // particles per second and a lifetime multiplier of 1 are the values the first fade starts
        // from.
        switchParticleSystemEM = switchParticleSystem.emission;
        switchParticleSystemEM.rateOverTime = new ParticleSystem.MinMaxCurve(10f);
        switchParticleSystemMain = switchParticleSystem.main;
        switchParticleSystemMain.startLifetimeMultiplier = 1f;
    }

    private void SetupGemMaterial()
    {
        // Apply color changes using a MaterialPropertyBlock to avoid instantiating new materials.
        materialPropertyBlock = new MaterialPropertyBlock();
        // Emission starts at 0 and is later read back from the gem renderer as the fade's start
        // point; both colours take the switch colour, or white when no SwitchColor is set.
        materialPropertyBlock.SetFloat("_EmissionAmount", 0f);
        materialPropertyBlock.SetColor("_EmissionColor", Color);
        materialPropertyBlock.SetColor("_TeamColor", Color);

        gemMeshRenderer = gemTransform.GetComponent<MeshRenderer>();
        gemMeshRenderer.SetPropertyBlock(materialPropertyBlock);

        houseMeshRenderer = gemTransform.parent.gameObject.GetComponent<MeshRenderer>();
        // The gem's parent shares the same block only when its shared material uses one of these
        // two shaders; otherwise the field is cleared so the fade loop leaves that renderer alone.
        if (houseMeshRenderer != null && (houseMeshRenderer.sharedMaterial.shader.name == "Elteren Mobile Specular Emission V2"
            || houseMeshRenderer.sharedMaterial.shader.name == "Elteren Mobile Team Specular"))
        {
            houseMeshRenderer.SetPropertyBlock(materialPropertyBlock);
        }
        else
        {
            houseMeshRenderer = null;
        }

        // Captured once in Awake, so both positions are relative to the gem's authored local
        // position.
        gemOffPosition = gemTransform.localPosition;
        gemOnPosition = gemTransform.localPosition + gemOnPositionOffset;
    }

    private void SortBrokersById()
	{
		////sorting cube action brokers by their chain order to ensure correct order when chaining actions
		Array.Sort(cubeActionBrokers, delegate (CubeActionBroker a, CubeActionBroker b)
		{
			// Sorts in ascending chainId order. Array.Sort is not stable, so brokers with equal
			// ids can come out in either order, which is why CheckConfigAtRunTime warns about
			// duplicates.
			return a.chainId.CompareTo(b.chainId);
		});
	}

	private void SetParentRotationControl()
	{
		// The search starts at the parent; when it finds nothing, rotationControl stays null and
		// CheckConfigAtRunTime reports it.
		Transform cubeParent = DIGUtil.FindParentWithName(transform.parent, "Cube");
		if(cubeParent != null) 
		{
			rotationControl = cubeParent.GetComponent<CubeRotationControl>();
		}
	}

	/// <summary>
	/// Editor-side checks that only log warnings: the parent must be named Terrain or Object, and
	/// particlePrefab must be set because Awake instantiates it.
	/// </summary>
	public void CheckConfigAtLevelSave()
	{
        if (transform.parent.name != "Terrain" && transform.parent.name != "Object")
        {
            Debug.LogWarning("SpinSwitch:" + DIGUtil.GetHierarchyPath(transform) + "Check to ensure Switch is parented to either Terrain or Object group.", this);
        }

        if (particlePrefab == null)
        {
            Debug.LogWarning("SpinSwitch:" + DIGUtil.GetHierarchyPath(transform) + "Please set ParticlePrefab. This is a FATAL error.", this);
        }
    }

    public void CheckConfigAtRunTime()
	{
		// The switch needs an ancestor cube whose rotation mode is Spin, since only completed
		// rotations toggle it.
		if(rotationControl == null)
		{
			Debug.LogWarning("SpinSwitch:" + DIGUtil.GetHierarchyPath(transform) + "No CubeRotationControl found in parents. Check to ensure Switch is a child of a cube.", this);
		}
		else if(rotationControl.rotationAllowed != CubeRotationControl.RotationAllowed.Spin)
		{
			Debug.LogWarning("SpinSwitch:" + DIGUtil.GetHierarchyPath(transform) + "CubeRotationControl not set to \"Spin\"", this);
		}

		////making sure switch is not set to chain actions and has duplicate chain ids
		if(chainActions)
		{
			if(cubeActionBrokers != null && cubeActionBrokers.Length > 0)
			{
				// Only neighbours are compared, so this relies on the array already being sorted;
				// e.g. ids 0, 1, 1, 2 log the warning at the third broker and stop checking.
				int lastChainId = -1;
				for(int i = 0; i < cubeActionBrokers.Length; i++)
				{
					if(cubeActionBrokers[i].chainId == lastChainId)
					{
						Debug.LogWarning("SpinSwitch:" + DIGUtil.GetHierarchyPath(transform) + "Duplicate chain ids on CubeActionBroker.  This will lead to possible out of order chaining.", this);
						break;
					}
					else
					{
						lastChainId = cubeActionBrokers[i].chainId;
					}
				}
			}
			else
			{
				Debug.LogWarning("SpinSwitch:" + DIGUtil.GetHierarchyPath(transform) + "NULL or Zero target CAB (and check Chain IDs)", this);
			}
		}
	}

	private void OnEnable()
	{
		// Completed rotations flip the activation and cube changes refresh the lock-dependent
		// look, while face up/down events only affect particles.
		rotationControl.OnRotationCompleted += ToggleActivation;
        rotationControl.OnCubeChanged += ToggleLocked;
        if (parentFaceFader != null)
        {
            parentFaceFader.OnIsUp += UpdateParticlesActive;
            parentFaceFader.OnIsDown += UpdateParticlesActive;
        }
        UpdateParticlesActive();
        animator.SetBool(Constants.ANIMATION_VAR_ACTIVE, !rotationControl.RotationLocked);
    }

	private void OnDisable()
	{
		rotationControl.OnRotationCompleted -= ToggleActivation;
        rotationControl.OnCubeChanged -= ToggleLocked;
        if (parentFaceFader != null)
        {
            parentFaceFader.OnIsUp -= UpdateParticlesActive;
            parentFaceFader.OnIsDown -= UpdateParticlesActive;
        }
    }

    private void UpdateParticlesActive()
    {
        // When the parent face is down, particles just stop and any running fade carries on.
        // Otherwise isActivated is tested first, so an active switch on a locked cube still shows
        // the active look: emission 4, 250/s, lifetime 5. Locked shows emission 0 with particles
        // stopped, and spinnable idle shows 0.25, 50/s, lifetime 3.
        if (parentFaceFader != null && !parentFaceFader.IsFaceUp)
        {
            switchParticleSystem.Stop();
        }
        else
        {
            if (changeSwitchCR != null)
            {
                StopCoroutine(changeSwitchCR);
            }

            if (isActivated)
            {
                changeSwitchCR = StartCoroutine(ChangeSwitchVisualState(4f, 250, 5f, true));
            }
            else if (rotationControl.RotationLocked)
            {
                changeSwitchCR = StartCoroutine(ChangeSwitchVisualState(0f, 25, 1f, false));
            }
            else
            {
                changeSwitchCR = StartCoroutine(ChangeSwitchVisualState(0.25f, 50, 3f, true));
            }
        }
    }

    /// <summary>
    /// Start values are read back from the emission module and the gem's property block, so a fade
    /// that is cut off resumes from where it stopped. For example, going from 50 to 250 particles
    /// per second gives a rate of 150 at one second, when step is 0.5.
    /// </summary>
    private System.Collections.IEnumerator ChangeSwitchVisualState(float newEmission, int newRate, float newLifetime, bool activeParticles)
    {
        int curRate = (int)switchParticleSystemEM.rateOverTime.constantMax;
        float curLifetime = switchParticleSystemMain.startLifetimeMultiplier;

        // Apply color changes using a MaterialPropertyBlock to avoid instantiating new materials.
        gemMeshRenderer.GetPropertyBlock(materialPropertyBlock);
        float curEmission = materialPropertyBlock.GetFloat("_EmissionAmount");

        //Fade switch parts/particles
        switchParticleSystemEM.enabled = true;
        if (activeParticles)
        {
            switchParticleSystem.Play();
        }
        else
        {
            switchParticleSystem.Stop();
        }

        float duration = 0f;
        const float maxDuration = 2f;
        while (duration < maxDuration)
        {
            float step = duration / maxDuration;
            switchParticleSystemEM.rateOverTime = Mathf.Lerp(curRate, newRate, step);
            switchParticleSystemMain.startLifetimeMultiplier = Mathf.Lerp(curLifetime, newLifetime, step);
            float instantEmission = Mathf.Lerp(curEmission, newEmission, step);
            materialPropertyBlock.SetFloat("_EmissionAmount", instantEmission);
            gemMeshRenderer.SetPropertyBlock(materialPropertyBlock);
            // The house renderer gets the same block so its emission tracks the gem's.
            if (houseMeshRenderer != null)
            {
                houseMeshRenderer.SetPropertyBlock(materialPropertyBlock);
            }

            // increase duration based on timescale ensuring the fade is based on scaled time.
            duration += Time.deltaTime;

            yield return null;
        }
    }

    /// <summary> Handles when the rotation starts OR finishes, this is to update the animator. </summary>
    public void ToggleLocked()
    {
        // Re-runs the visual choice because the locked case depends on RotationLocked, then sets
        // the animator's active flag to the opposite of that lock.
        UpdateParticlesActive();
        animator.SetBool(Constants.ANIMATION_VAR_ACTIVE, !rotationControl.RotationLocked);
    }

    /// <summary> Handles when the rotation finishes, this is to update the switch. </summary>
    public void ToggleActivation()
	{
		// Each completed rotation flips the switch; a one-use switch stays on because Activate
		// ignores later calls.
		if(!isActivated)
		{
			Activate();
		}
		else
		{
			Deactivate();
		}
	}

    public void Restore(bool activated)
    {
        // Sets the state directly without running brokers. When on, it calls only the base
        // Activate, which raises OnActivate but skips this class's one-use and broker handling;
        // the gem, particles and animator then move to match.
        isActivated = activated;
        if (isActivated)
            base.Activate();

        UpdateCrystal();
        UpdateParticlesActive();
        animator.SetBool(Constants.ANIMATION_VAR_ACTIVE, !rotationControl.RotationLocked);
    }

    public void UpdateCrystal()
    {
        if (isActivated)
        {
            // StopAllCoroutines ends every coroutine on this component, including a running fade
            // or broker chain, before the gem starts moving.
            StopAllCoroutines();
            StartCoroutine(MoveCrystal(gemOnPosition, 1f));
        }
        else
        {
            StartCoroutine(MoveCrystal(gemOffPosition, 1f));
        }
    }

    private System.Collections.IEnumerator MoveCrystal(Vector3 endPosition, float duration)
    {
        Vector3 startPosition = gemTransform.localPosition;

        float currentDuration = 0.0f;
        while (currentDuration < duration)
        {
            // step is taken before time is added, so each frame uses the previous frame's
            // progress; the assignment after the loop lands the gem exactly on endPosition.
            float step = currentDuration / duration;
            currentDuration += Time.deltaTime;
            gemTransform.localPosition = Vector3.Lerp(startPosition, endPosition, step);
            yield return null;
        }

        gemTransform.localPosition = endPosition;
    }

    protected override void Activate()
    {
        // base.Activate must run before UpdateCrystal and UpdateParticlesActive because both read
        // isActivated.
        if (isOneUse && isActivated)
        {
            return;
        }

        base.Activate();

        UpdateCrystal();
        UpdateParticlesActive();

        StartCoroutine(ActivateBrokers());

        if (isOneUse)
		{
			rotationControl.rotationAllowed = CubeRotationControl.RotationAllowed.None;
        }
	}

	protected override void Deactivate()
	{
        // Already off means nothing to undo; when chaining, brokers are then deactivated from the
        // highest chainId down.
        if (!isActivated)
        {
            return;
        }

        base.Deactivate();
	
		UpdateCrystal();
        UpdateParticlesActive();
		StartCoroutine(DeactivateBrokers());
	}

	private IEnumerator ActivateBrokers()
	{
		// Each broker gets until it reports completion or until its ActiveDuration plus the cube
		// rotation duration has passed, whichever comes first; e.g. if they sum to 1.5 s, the next
		// broker starts no later than about 1.5 s after this one.
		if (chainActions)
		{
			// lock player control while the chained actions play out
			lockController.Lock();
			for (int i = 0; i < cubeActionBrokers.Length; i++)
			{
				var cab = cubeActionBrokers[i];
				cab.Activate();

				// wait a frame after each activation to give it a chance to start the action in motion.
				yield return null;

				// The timer starts after the extra frame, so that frame is not counted toward the
				// cap.
				float t = 0f;
				// let this play out until we hit the end time, or the action before the end time has completed
				while (!cab.ActionComplete() && t < (cab.ActiveDuration + Constants.CUBE_ROTATION_DURATION))
				{
					t += Time.deltaTime;
					yield return null;
				}
			}
			lockController.Unlock();
		}
		else
		{
			for (int i = 0; i < cubeActionBrokers.Length; i++)
			{
				cubeActionBrokers[i].Activate();
			}
		}
	}

	private IEnumerator DeactivateBrokers()
	{
		if (chainActions)
		{
			// lock player control while the chained actions play out
			lockController.Lock();
			// Reverse order undoes chained effects last-first, mirroring ActivateBrokers;
			// unchained mode below deactivates all brokers in array order in one frame.
			for (int i = (cubeActionBrokers.Length - 1); i >= 0; i--)
			{
				var cab = cubeActionBrokers[i];
				cab.Deactivate();

				// wait a frame after each deactivation to give it a chance to start the action in motion.
				yield return null;

				float t = 0f;
				// let this play out until we hit the end time, or the action before the end time has completed
				while (!cab.ActionComplete() && t < (cab.ActiveDuration + Constants.CUBE_ROTATION_DURATION))
				{
					t += Time.deltaTime;
					yield return null;
				}
			}
			lockController.Unlock();
		}
		else
		{
			for (int i = 0; i < cubeActionBrokers.Length; i++)
			{
				cubeActionBrokers[i].Deactivate();
			}
		}
	}
}
