using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CubeActionBroker))]
public class SwitchInteractable : SwitchEventBase, ICheckConfig
{
	public bool isOneUse;
	public bool isInvisible;
	private bool triggerEnterPending;
    private int lastActivationChangeFrame;
    public bool chainActions;

    private LockController lockController;

    public MeshRenderer onMeshRenderer;
	public Color activeColor = Color.green;
	public Color inactiveColor = Color.red;

	private CubeActionBroker[] cubeActionBrokers;

	private FaceFader parentFaceFader;

	void Start() 
	{
        lockController = ElterenUtil.GetLockController();

		cubeActionBrokers = gameObject.GetComponents<CubeActionBroker>();
		SortBrokersById();

		parentFaceFader = transform.parent.GetComponent<FaceFader>();

		isActivated = false;

		if(isInvisible)
		{
			var meshRenderers = GetComponentsInChildren<MeshRenderer>();
			for(int i = 0; i < meshRenderers.Length; i++)
			{
				meshRenderers[i].enabled = false;
			}
		}
	}

	public void CheckConfigAtLevelSave()
	{
		
	}

	public void CheckConfigAtRunTime()
	{
		///make sure switch is not set to chain actions and has duplicate chain ids
		if(chainActions)
		{
			int lastChainId = -1;
			for(int i = 0; i < cubeActionBrokers.Length; i++)
			{
				if(cubeActionBrokers[i].chainId == lastChainId)
				{
					Debug.LogWarning(string.Format("SwitchInteractable: {0} has duplicate chain ids on CubeActionBroker.  This will lead to possible out of order chaining"
						, DIGUtil.GetHierarchyPath(transform))
						, this);
					break;
				}
				else
				{
					lastChainId = cubeActionBrokers[i].chainId;
				}
			}
		}
	}

	// sorting cube action brokers by their chain order to ensure correct order when chaining actions
	private void SortBrokersById()
	{
		Array.Sort(cubeActionBrokers, delegate (CubeActionBroker a, CubeActionBroker b)
		{
			return a.chainId.CompareTo(b.chainId);
		});
	}

    public void Restore(bool activated)
    {
        isActivated = activated;
        if (onMeshRenderer != null)
        {
            onMeshRenderer.material.SetColor("_AlbedoColor", isActivated ? activeColor : inactiveColor);
        }
    }

    protected override void Activate()
    {
        if(isActivated || lastActivationChangeFrame >= Time.frameCount)
        {
            return;
        }
        lastActivationChangeFrame = Time.frameCount;
        base.Activate();

        SFXManager.PlaySound("switchActivate");
        StartCoroutine(ActivateBrokers());
        if (onMeshRenderer != null)
        {
            onMeshRenderer.material.SetColor("_AlbedoColor", activeColor);
        }
    }

    protected override void Deactivate()
    {
        if (!isActivated || isOneUse || lastActivationChangeFrame >= Time.frameCount)
        {
            return;
        }
        lastActivationChangeFrame = Time.frameCount;
        base.Deactivate();

        StartCoroutine(DeactivateBrokers());
        if (onMeshRenderer != null)
        {
            onMeshRenderer.material.SetColor("_AlbedoColor", inactiveColor);
        }
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (!collider.CompareTag("Player")
            && !collider.CompareTag("NPC")
            && !collider.CompareTag("NPC Statue"))
        {
            return;
        }

        if (parentFaceFader == null || parentFaceFader.IsFaceUp && !parentFaceFader.IsMoving)
        {
            triggerEnterPending = false;
            Activate();
        }
        else
        {
            triggerEnterPending = true;
        }
    }

    public void OnTriggerStay(Collider collider)
    {
        if (triggerEnterPending)
        {
            OnTriggerEnter(collider);
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        if (!collider.CompareTag("Player")
            && !collider.CompareTag("NPC")
            && !collider.CompareTag("NPC Statue"))
        {
            return;
        }

        if (parentFaceFader == null || parentFaceFader.IsFaceUp && !parentFaceFader.IsMoving)
        {
            Deactivate();
        }
    }

	private IEnumerator ActivateBrokers()
	{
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
