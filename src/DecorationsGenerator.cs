/*
 * Keeps a column of decoration mountains filled. init places initialDecorationsNum of them,
 * stepping upward. Each handleGenerator call adds one at itemSpawnPoint when the newest sits more
 * than minDecorationYDiff below it, then advances every decoration. Decorations come from the
 * pool, get this generator as their container, and leave the list through handleMountainRemoved
 * when cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecorationsGenerator : MountainSpawner, MountainContainer
{
    public Direction direction;
    public Transform initialSpawnPos;
    public float minDecorationYDiff = 5f;
    public float randomDEcorationYDiff = 2f;
    public int initialDecorationsNum = 5;
    public Transform itemsParent;
    public DynamicMountain[] mountainsPrefabs;
    public Transform itemSpawnPoint;
    protected List<DynamicMountain> decorations;
    protected ChopperLevel level;


    public void init(ChopperLevel endlessLevel)
    {
        this.decorations = new List<DynamicMountain>();
        this.level = endlessLevel;
        this.spawnInitial();
    }

    protected void spawnInitial()
    {
        // Example: a start y of 0 with randomDEcorationYDiff 2 puts the first decoration in [0,
        // 2]; with the defaults each next one lies 5 to 7 higher.
        float baseY = this.initialSpawnPos.position.y + UnityEngine.Random.value * randomDEcorationYDiff;
        for (int i = 0; i < this.initialDecorationsNum; i++)
        {
            this.spawnNewPrefab(baseY);
            baseY += this.minDecorationYDiff + UnityEngine.Random.value * randomDEcorationYDiff;
        }
    }

    protected void handleDecoarations()
    {
        for (int i = 0; i < decorations.Count; i++)
        {
            decorations[i].handleMountain();
        }
    }

    public void handleGenerator()
    {
        bool shouldSpawn = false;
        if (this.decorations.Count > 0)
        {
            // Example: spawn point at y 20 and newest decoration at y 14 give 6 > 5, so a new one
            // is placed between y 20 and 22.
            if (this.itemSpawnPoint.position.y - this.decorations[this.decorations.Count - 1].transform.position.y > this.minDecorationYDiff)
            {
                shouldSpawn = true;
            }
        }
        else
        {
            shouldSpawn = true;
        }

        if (shouldSpawn)
        {
            Vector3 position = this.itemSpawnPoint.position +
                               UnityEngine.Random.value*this.randomDEcorationYDiff*Vector3.up;
            this.spawnNewPrefab(position.y);
        }
        this.handleDecoarations();
    }

    protected void spawnNewPrefab(float y)
    {
        var  go = PoolManager.Spawn(this.getPrefab());
        DynamicMountain dyn = go.GetComponent<DynamicMountain>();
        float x;

        // A prefab's predefined X wins over the spawner's random X; Z comes from the generator.
        if (dyn.hasPredefinedXPos)
        {
            x = dyn.predefinedPos.x;
        }
        else
        {
            x = this.getRandomXPos();
        }
        go.transform.position = new Vector3(x, y, this.transform.position.z);
        dyn.init(level, this);
        decorations.Add(dyn);

        // Plane spawners also receive itemsParent, after init.
        if (dyn is DynamicPlaneSpawner)
        {
            ((DynamicPlaneSpawner) dyn).setItemsParent(this.itemsParent);
        }
    }

    protected GameObject getPrefab()
    {
        // Random.value can be exactly 1, so the index can equal the length and is clamped: with 3
        // prefabs, 1.0 gives 3, clamped to 2.
        int index = (int) (UnityEngine.Random.value*mountainsPrefabs.Length);
        if (index >= mountainsPrefabs.Length)
        {
            index = mountainsPrefabs.Length - 1;
        }
        return mountainsPrefabs[index].gameObject;
    }

    public void clear()
    {
        // Each decoration's clear removes it through handleMountainRemoved, so the loop empties
        // the list.
        while (this.decorations.Count > 0)
        {
            this.decorations[0].clear();
        }
    }
    public void handleMountainRemoved(DynamicMountain mountain)
    {
        decorations.Remove(mountain);
    }
}
