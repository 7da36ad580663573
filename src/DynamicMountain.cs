/*
 * A pooled mountain that carries victims, reports its geometry for stacking, and removes itself
 * once it falls below the level's removal point. init must run before any other call, since it
 * sets the container, the level and the victim list. Victims are spawned from the pool onto
 * victimLocations, either at init or later through placeVictims. clear unregisters the mountain
 * from its container, clears its victims and returns it to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMountain : MonoBehaviour
{
    public Vector3 predefinedPos = Vector3.zero;
    public bool hasPredefinedXPos;
    public bool hasPredefinedYPos;
    public Transform victimSpawnPoint;
    public Transform bottomPoint;
    public Transform basePoint;
    public GameObject[] victimPrefabs;
    public int initialVictimsNumber = 0;
    public Transform[] victimLocations;
    protected List<Victim> currentVictims;
    /// <summary>
    /// Window used when building spawn lists: a prefab qualifies while victims generated exceed
    /// minimalPointsToSpawn and, unless it is -1, stay below maximalPointsToSpawn.
    /// </summary>
    public int minimalPointsToSpawn = -1;
    public int maximalPointsToSpawn = -1;
    protected ChopperLevel level;
    /// <summary>
    /// Number of copies added to each side's list, so higher values make this prefab proportionally
    /// likelier to be drawn.
    /// </summary>
    public int numberInList = 1; // we place multiple of this same mountain...
    /// <summary>
    /// Entries 0 and 1 say whether the prefab may appear in the first or the second side's list.
    /// </summary>
    public bool[] sideSupported = {true, true};
    /// <summary>
    /// Owner that is notified through handleMountainRemoved when this mountain is cleared.
    /// </summary>
    protected MountainContainer container;

    public virtual void init(ChopperLevel l, MountainContainer cont)
    {
        this.container = cont;
        this.level = l;
        currentVictims = new List<Victim>();
        if (this.initialVictimsNumber > 0)
        {
            this.placeVictims(this.initialVictimsNumber, false);
        }
    }

    /// <summary>
    /// Returns null instead of throwing when ind is past the end.
    /// </summary>
    public Victim getVictim(int ind)
    {
        if (currentVictims.Count <= ind)
        {
            return null;
        }
        return this.currentVictims[ind];
    }

    public int getVictimsNumber()
    {
        return currentVictims.Count;
    }

    /// <summary>
    /// Heights come from local positions, so they equal world distances only at unit scale.
    /// </summary>
    public float getHeight()
    {
        return this.victimSpawnPoint.localPosition.y - this.bottomPoint.localPosition.y;
    }

    /// <summary>
    /// Distance from the pivot down to bottomPoint: a bottomPoint at local y -1.5 returns 1.5,
    /// which the caller adds to yPos so the bottom lands on its target height.
    /// </summary>
    public float getSpawnDifference()
    {
        return -this.bottomPoint.localPosition.y;
    }

    public float getBaseDiffernece()
    {
        return -this.basePoint.localPosition.y;
    }

    protected void checkRemoveMountain()
    {
        if (transform.position.y < this.level.removeMountainPosition.position.y)
        {
            this.clear();
        }
    }

    /// <summary>
    /// index must be below getVictimsNumber.
    /// </summary>
    public void setVictimCollected(int index, Chopper chop)
    {
        this.currentVictims[index].setCollected(chop);
    }

    public void placeVictims(int num, bool external = true)
    {
        // With external true (the default), mountains that already spawned their initial victims
        // accept no more.
        if (external && this.initialVictimsNumber > 0) // do not place external victims on these mountains...
            return;

        List<Transform> locations = new List<Transform>();
        for (int i = 0; i < this.victimLocations.Length; i++)
        {
            locations.Add(this.victimLocations[i]);
        }
        // When num differs from the number of locations, locations are drawn at random without
        // repeats; otherwise victim rr goes to location rr. Example: with 2 locations, num 1 picks
        // one of the two at random, while num 2 fills both in order.
        bool placeOpposite = (num != this.victimLocations.Length);

        List<GameObject> specificPrefabs = new List<GameObject>();
        specificPrefabs.AddRange(victimPrefabs);

        if (victimPrefabs.Length > 0)
        {
            for (int rr = 0; rr < num; rr++)
            {
                int random = UnityEngine.Random.Range(0, specificPrefabs.Count);
                var go = PoolManager.Spawn(specificPrefabs[random]);

                if (specificPrefabs.Count > 0)
                {
                    // Each drawn prefab leaves the candidate list, so one call repeats no prefab
                    // while others remain.
                    specificPrefabs.RemoveAt(random);
                }
                Transform loc = null;

                if (placeOpposite && locations.Count > 0)
                {
                    random = UnityEngine.Random.Range(0, locations.Count);

                    loc = locations[random];
                    locations.RemoveAt(random);
                }
                else
                {
                    loc = this.victimLocations[rr];
                }

                go.transform.position = loc.position;
				Victim vic = go.GetComponent<Victim>();
                // Parenting to the location's parent makes the victim move with the mountain.
                vic.transform.parent = loc.parent;
                vic.init(this);
                currentVictims.Add(vic);
            }
        }
    }

    public void handleVictimCleared(Victim v)
    {
        currentVictims.Remove(v);
    }
    public virtual void handleMountain()
    {
        checkRemoveMountain();
    }

    /// <summary>
    /// Order: detach, unregister from the container, clear the victims, then despawn; the victim
    /// loop ends only once handleVictimCleared has taken each one out of the list.
    /// </summary>
    public virtual void clear()
    {
        transform.parent = null;
        container.handleMountainRemoved(this);
        while (currentVictims.Count > 0)
        {
            currentVictims[0].clear();
        }
        PoolManager.Despawn(gameObject);
    }
}
