/*
 * Trigger zone that passes player entry on to every registered MirageActor, either as Enter or as
 * Exit toward this zone's waypoint. Several mirages can share one zone: Initialize adds each one
 * and sets the role, so the last call decides whether the zone enters or exits.
 */
using System.Collections.Generic;
using UnityEngine;

public class MirageTrigger : MonoBehaviour
{
    [SerializeField]
    private PathfindingWaypoint targetWaypoint;

    List<MirageActor> mirageActors;
    bool entryTrigger;

    public void Initialize(MirageActor actor, bool entryTrigger)
    {
        if (mirageActors == null)
        {
            mirageActors = new List<MirageActor>();
        }
    
        mirageActors.Add(actor);
        this.entryTrigger = entryTrigger;
    }

    private void OnTriggerEnter( Collider other)
    {
        if (!other.CompareTag("Player") || mirageActors == null)
        {
            return;
        }

        for (int i = 0; i < mirageActors.Count; i++)
        {
            if (entryTrigger)
            {
                mirageActors[i].Enter();
            }
            else
            {
                mirageActors[i].Exit(targetWaypoint);
            }
        }
    }
}
