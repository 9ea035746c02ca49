/*
 * Turns its parent face into a switch: when the face fader reports the face up, every
 * CubeActionBroker on this object is activated, and when it reports down, they are deactivated.
 * Brokers are sorted by chainId in Start. With chainActions set, they run one at a time in that
 * order (reverse order when deactivating) while the lock controller is held; otherwise they all
 * fire in the same frame. A one-use switch stops its cube from rotating after the first
 * activation, and the config checks report bad parenting, missing components and duplicate chain
 * ids.
 */
using System;
using System.Collections;
using UnityEngine;

public class ActiveFaceSwitch : SwitchEventBase, ICheckConfig
{
    public bool isOneUse;
    public bool chainActions;

    private FaceFader faceFader;
    private CubeRotationControl rotationControl;
    private CubeActionBroker[] cubeActionBrokers;
    private LockController lockController;

    /// <summary>
    /// OnEnable, which Unity calls right after Awake, subscribes to faceFader, so the fader must
    /// already be found here.
    /// </summary>
    void Awake()
    {
        faceFader = DIGUtil.GetParentFaceFader(transform);
        faceFader.EnableLockWhileChanging();

        cubeActionBrokers = gameObject.GetComponents<CubeActionBroker>();
        lockController = ElterenUtil.GetLockController();
        SetParentRotationControl();
    }

    void Start()
    {
        SortBrokersById();
    }

    /// <summary>
    /// Searches upward from the parent for an object named Cube; if none is found, rotationControl
    /// stays null, and CheckConfigAtRunTime reports it.
    /// </summary>
    private void SetParentRotationControl()
    {
        Transform cube = DIGUtil.FindParentWithName(transform.parent, "Cube");
        if (cube != null)
        {
            rotationControl = cube.GetComponent<CubeRotationControl>();
        }
    }

    /// <summary>
    /// Sorts ascending so chained activation runs the lowest id first; brokers with equal ids have
    /// no guaranteed order, because Array.Sort is not stable.
    /// </summary>
    private void SortBrokersById()
    {
        Array.Sort(cubeActionBrokers, delegate (CubeActionBroker a, CubeActionBroker b)
        {
            return (a.chainId.CompareTo(b.chainId));
        }
        );
    }

    public void CheckConfigAtLevelSave()
    {
        if (transform.parent.name != "Terrain" && transform.parent.name != "Object")
        {
            Debug.LogWarning("ActiveFaceSwitch:" + DIGUtil.GetHierarchyPath(transform) +
            "Check to ensure Switch is parented to either Terrain or Object group.",this);
        }

        // Works only on the sorted array, where equal ids sit next to each other, so comparing
        // each id with the previous one finds a duplicate; ids 1, 2, 2 warn at the third broker,
        // and only the first duplicate is reported.
        if (chainActions)
        {
            int lastBrokerId = -1;

            for (int i = 0; i < cubeActionBrokers.Length; i++)
            {
                if (cubeActionBrokers[i].chainId == lastBrokerId)
                {
                    Debug.LogWarning("SwitchInteractable:" + DIGUtil.GetHierarchyPath(transform) +
                        " has duplicate chain ids on CubeActionBroker.  This will lead to possible out of order chaining.", this);
                    break;
                }
                else
                {
                    lastBrokerId = cubeActionBrokers[i].chainId;
                }
            }
        }
    }

    public void CheckConfigAtRunTime()
    {
        if (faceFader == null)
        {
            Debug.LogWarning("ActiveFaceSwitch:" + DIGUtil.GetHierarchyPath(transform) +
            "FaceFader not found on parent face. Check to make sure the switch object is childed to a game object with this component.", this);
        }

        if (rotationControl == null)
        {
            Debug.LogWarning("ActiveFaceSwitch:" + DIGUtil.GetHierarchyPath(transform) +
            "No CubeRotationControl found in parents. Check to ensure Switch is a child of a cube.", this);
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means a disabled switch ignores face
    /// changes.
    /// </summary>
    private void OnEnable() 
    {
        faceFader.OnIsUp += Activate;
        faceFader.OnIsDown += Deactivate;
    }

    private void OnDisable() 
    {
        faceFader.OnIsUp -= Activate;
        faceFader.OnIsDown -= Deactivate;
    }

    /// <summary>
    /// The isActivated guard drops repeated up events, so the brokers are not started twice for one
    /// activation.
    /// </summary>
    protected override void Activate()
    {
        if (isActivated == true)
        {
            return;
        }

        base.Activate();

        StartCoroutine(ActivateBrokers());

        // A one-use switch sets the parent cube's rotation to None right after its first
        // activation.
        if (isOneUse)
        {
            rotationControl.rotationAllowed = CubeRotationControl.RotationAllowed.None;
        }
    }

    protected override void Deactivate()
    {
        if (isActivated == false)
        {
            return;
        }

        base.Deactivate();

        StartCoroutine(DeactivateBrokers());
    }

    /// <summary>
    /// In chain mode, each broker gets one frame after Activate. The loop then waits until the
    /// broker reports ActionComplete or until its ActiveDuration plus 0.45 seconds has passed; with
    /// ActiveDuration 1, that is at most about 1.45 s. The lock is held across the whole chain and
    /// released only after the last broker.
    /// </summary>
    private IEnumerator ActivateBrokers()
    {
        if (chainActions)
        {
            lockController.Lock();

            for (int i = 0; i < cubeActionBrokers.Length; i++)
            {
                CubeActionBroker cab = cubeActionBrokers[i];
                cab.Activate();
                yield return null;

                float time = 0;

                while (cab.ActionComplete() == false &&
                    time < (cab.ActiveDuration + Constants.CUBE_ROTATION_DURATION))
                {
                    time += Time.deltaTime;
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

    /// <summary>
    /// Same waiting rules as ActivateBrokers, but the chain runs from the highest chainId down, so
    /// actions are undone in reverse; the unchained branch still goes forward.
    /// </summary>
    private IEnumerator DeactivateBrokers()
    {
        if (chainActions)
        {
            lockController.Lock();

            for (int i = cubeActionBrokers.Length - 1; i >= 0; i--)
            {
                CubeActionBroker cab = cubeActionBrokers[i];
                cab.Deactivate();
                yield return null;

                float time = 0;

                while (cab.ActionComplete() == false &&
                    time < (cab.ActiveDuration + Constants.CUBE_ROTATION_DURATION))
                {
                    time += Time.deltaTime;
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
