/*
 * Acts as a switch driven by other switches: it activates when every listed switch is activated
 * and deactivates when any of them drops. Its handlers are attached to the listed switches on
 * enable and detached on disable. Activation triggers every CubeActionBroker on this object,
 * either all at once or, with chainActions, one at a time under the global lock. Deactivation of
 * chained brokers runs in reverse order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CubeActionBroker))]
public class MultiSwitchMonitor : SwitchEventBase
{
    /// <summary>
    /// Once activated, the monitor ignores every later deactivation and activation.
    /// </summary>
    public bool isOneUse;
    public bool chainActions;
    public SwitchEventBase[] switches;
    private CubeActionBroker[] cubeActionBrokers;

    private LockController lockController;

    private void Awake()
    {
        cubeActionBrokers = GetComponents<CubeActionBroker>();
        lockController = ElterenUtil.GetLockController();
    }

    private void OnEnable()
    {
        for (int i = 0; i < switches.Length; i++)
        {
            var sw = switches[i];
            sw.OnActivate += CheckSwitches;
            sw.OnDeactivate += CheckSwitches;
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < switches.Length; i++)
        {
            var sw = switches[i];
            sw.OnActivate -= CheckSwitches;
            sw.OnDeactivate -= CheckSwitches;
        }
    }

    public void CheckSwitches(SwitchEventBase seb)
    {
        // An empty switches array counts as all activated.
        var allActivated = true;
        for (int i = 0; i < switches.Length; i++)
        {
            if (!switches[i].IsActivated)
            {
                allActivated = false;
                break;
            }
        }
        // Acts only on a change in state, so repeated events with the same outcome do nothing.
        if (!isActivated && allActivated)
        {
            Activate();
        }
        else if (isActivated && !allActivated)
        {
            Deactivate();
        }
    }

    protected override void Activate()
    {
        // Blocks a second run of the brokers after a one-use activation.
        if (isOneUse && isActivated)
        {
            return;
        }
        base.Activate();
        StartCoroutine(ActivateBrokers());
    }

    protected override void Deactivate()
    {
        // One-use monitors never deactivate, and an inactive one has nothing to undo.
        if (!isActivated || isOneUse)
        {
            return;
        }
        base.Deactivate();
        StartCoroutine(DeactivateBrokers());
    }

    private IEnumerator ActivateBrokers()
    {
        if (chainActions)
        {
            lockController.Lock();
            for (int i = 0; i < cubeActionBrokers.Length; i++)
            {
                var cab = cubeActionBrokers[i];
                cab.Activate();

                yield return null; // wait a single frame to ensure the action has completed

                //realistically we'll never use a max delay this long
                float timeTillMaxDelay = cab.ActiveDuration + Constants.CUBE_ROTATION_DURATION;
                float timeElapsed = 0;
                while (!cab.ActionComplete() && timeElapsed < timeTillMaxDelay)
                {
                    timeElapsed += Time.deltaTime;
                    yield return null;
                }
            }
            lockController.Unlock();
            yield break;
        }
        for (int i = 0; i < cubeActionBrokers.Length; i++)
        {
            cubeActionBrokers[i].Activate();
        }
    }

    private IEnumerator DeactivateBrokers()
    {
        if (chainActions)
        {
            lockController.Lock();
            // Reverse order undoes the chained steps opposite to how they were applied; unchained
            // deactivation below runs in forward order without the lock.
            for (int i = cubeActionBrokers.Length - 1; i >= 0; i--)
            {
                var cab = cubeActionBrokers[i];
                cab.Deactivate();

                yield return null; // wait a single frame to ensure the action has completed

                //realistically we'll never use a max delay this long
                float timeTillMaxDelay = cab.ActiveDuration + Constants.CUBE_ROTATION_DURATION;
                float timeElapsed = 0;
                while (!cab.ActionComplete() && timeElapsed < timeTillMaxDelay)
                {
                    timeElapsed += Time.deltaTime;
                    yield return null;
                }
            }
            lockController.Unlock();
            yield break;
        }
        for (int i = 0; i < cubeActionBrokers.Length; i++)
        {
            cubeActionBrokers[i].Deactivate();
        }
    }
}
