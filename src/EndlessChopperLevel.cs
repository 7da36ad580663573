/*
 * Extends the level with mountains generated upward, either without end or, when victimsToCollect
 * is set, until that count plus a final landing mountain. handleLevel spawns a new mountain
 * whenever the newest one is close above the camera. spawnNewMountain alternates spawners, picks a
 * landing, special or random prefab, stacks it above the previous mountain and hands its victims
 * to the chopper. Each collected point raises the chopper speed and derives the camera and water
 * speed from it, with the growth slowing in stages.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EndlessChopperLevel : ChopperLevel
{
    public MountainSpawner[] mountainSpawners;
    public DynamicMountain[] mountainsPrefabs;
    /// <summary>
    /// Spawner for the next mountain; it also indexes the two obstacle lists, so with two spawners
    /// it stays 0 or 1.
    /// </summary>
    public int currentMountainSpawnerIndex = 1;
    public int initialMountainsNumber = 4;
    /// <summary>
    /// A new mountain spawns once the newest one is less than this far above the camera.
    /// </summary>
    protected float yDiffToSpawn = 6f;
    public float minYMargin = 0.2f;
    public float maxYMargin = 2f;
    /// <summary>
    /// Mountains spawned so far, special ones included.
    /// </summary>
    protected int obstaclesGenerated = 0;
    public Transform baseFirstSpawn;
    /// <summary>
    /// Counts regular and landing mountains; special prefabs do not count.
    /// </summary>
    protected int victimGenerated = 0;
    protected int currentMaxVictims = 1;
    public float basicCameraSpeedFactor = 0.5f;
    public float minCameraSpeedDifference = 0.1f;

    public float helicopterSpeed = 1f;

    /// <summary>
    /// These three tables are indexed by currentChangeValIndex, which only moves forward: speed
    /// growth per point, camera factor decrease per point, and the camera speed threshold that
    /// advances the index.
    /// </summary>
    protected float[] heliSpeedIncreaseFactors = {1.05f, 1.03f, 1.01f, 1.0005f};


    protected float[] cameraDifferences = {0.01f, 0.0075f, 0.005f, 0.003f};

    protected float[] changeFactorVals = {0.8f, 1f, 1.2f, 1.5f};


    protected float currentCameraSpeed;
    protected float currentCameraSpeedFactor;
    protected int currentChangeValIndex = 0;

    /// <summary>
    /// Two lists drawn without replacement, one per side, refilled when the drawn side runs empty.
    /// </summary>
    protected List<DynamicMountain>[] obstaclesLists;

    public DynamicMountain landingMountainPrefab;
    protected Vector3 removePointDelta = new Vector3(0f, 10f, 0f);


    public override void init(GameEngine main, Chopper chop)
    {
        // base.init creates dynamicMountains, so the initial mountains can only be spawned after
        // it.
        base.init(main, chop);
        this.spawnInitialMountains();
        this.currentCameraSpeedFactor = this.basicCameraSpeedFactor;
        this.showInitialHiglight();
    }

    /// <summary>
    /// Expects the first mountain to hold a victim, which is highlighted at twice higlightDelta
    /// above it for 2 seconds.
    /// </summary>
    protected virtual void showInitialHiglight()
    {
        gameEngine.showHiglightForTime(
            dynamicMountains[0].getVictim(0).transform.position + 2f*this.higlightDelta,
            this.dynamicMountains[0].getVictim(0).transform, 2f);
    }

    protected virtual void spawnInitialMountains()
    {
        for (int i = 0; i < this.initialMountainsNumber; i++)
        {
            this.spawnNewMountain();
        }
    }

    public override bool hasTimeResult()
    {
        return this.victimsToCollect != -1;
    }


    protected void handleSpawningNewMountain()
    {
        if (this.shouldSpawnNewMountain())
        {
            spawnNewMountain();
        }
    }

    public override int getMoneyForStars(int stars)
    {
        // stars / 10 is integer division before the float conversion. Example: 25 stars give level
        // 2, and 2 × √2 × 10 ≈ 28.3 truncates to 28, for a total of 53; below 10 stars the result
        // is just stars.
        float starsLevel = stars / 10;
        return stars + (int) (starsLevel*Mathf.Sqrt(starsLevel)*10);
    }

    /// <summary>
    /// True when any active RocketSpawner asks for the next mountain to sit on a border.
    /// </summary>
    protected bool shouldSpawnOnBorders()
    {
        for (int i = 0; i < currentSpecialEmitters.Count; i++)
        {
            if ((currentSpecialEmitters[i] is RocketSpawner) && ((RocketSpawner) currentSpecialEmitters[i]).shouldSpawnMountainOnBorder())
            {
                return true;
            }
        }
        return false;
    }

    public float getCurrentCameraSpeed()
    {
        return currentCameraSpeed;
    }

    public float getCurrentCameraHeight()
    {
        return gameEngine.cameraMoving.transform.position.y;
    }

    
    /// <summary>
    /// Scans mountains in spawn order and highlights, for 1 second, the first whose first victim is
    /// active and collectable.
    /// </summary>
    protected void higlightFirstNotCollected ()
    {
        for (int i = 0; i < this.dynamicMountains.Count; i++)
        {
            if (this.dynamicMountains[i].getVictim(0) != null && this.dynamicMountains[i].getVictim(0).gameObject.activeInHierarchy && this.dynamicMountains[i].getVictim(0).canBeCollected())
            {
                Victim v = this.dynamicMountains[i].getVictim(0);
                this.gameEngine.showHiglightForTime(v.transform.position + 2f*this.higlightDelta, v.transform, 1f);
                return;
            }
        }
    }

    public override void notifyCollectedFromMountain (Chopper chop, DynamicMountain mount)
    {
        // Guidance is given only while fewer than three points are collected.
        if (this.getCurrentPoints() < 3)
        {
            this.higlightFirstNotCollected();
        }
    }

    protected virtual bool shouldSpawnNewMountain()
    {
        // With an empty list this never spawns, which is why init spawns the first mountains
        // directly.
        if (dynamicMountains.Count > 0)
        {
            if (dynamicMountains[dynamicMountains.Count - 1].transform.position.y - gameEngine.cameraMoving.transform.position.y < yDiffToSpawn)
            {
                // In finite mode mountains keep coming until victimGenerated passes
                // victimsToCollect: with a target of 10, the mountain spawned at victimGenerated
                // 10 is the landing mountain, which raises the count to 11 and stops spawning.
                if (this.victimsToCollect == -1 || this.victimGenerated < this.victimsToCollect + 1)
                    return true;
            }
        }
        return false;
    }

    protected float getNextMountainYMargin()
    {
        // obstaclesGenerated counts earlier mountains, so the second mountain (count 1) gets a
        // fixed gap of 2 and later ones a random gap between minYMargin and maxYMargin.
        if (this.obstaclesGenerated > 1)
        {
            return this.minYMargin + UnityEngine.Random.value * (this.maxYMargin - this.minYMargin);
        }
        else
        {
            return 2f;
        }
    }

    protected override void handleDestPointsAchieved()
    {
        // Endless mode never opens a landing.
        if (victimsToCollect != -1)
            base.handleDestPointsAchieved();
    }

    public override bool isEndless()
    {
        return victimsToCollect == -1;
    }

    protected virtual bool shouldPlaceOnCenter()
    {
        return false;
    }


    /// <summary>
    /// Spawners alternate side each call. side keeps the side used for this mountain so the prefab
    /// can be picked from that side's list. A special prefab advances the side a second time.
    /// </summary>
    protected void spawnNewMountain()
    {
        float xPos = mountainSpawners[currentMountainSpawnerIndex].getRandomXPos();
        int side = currentMountainSpawnerIndex;
        if (this.shouldPlaceOnCenter())
        {
            xPos = 0f;
        }
        // Border placement uses the right edge for spawner 1 and the left edge for any other, and
        // it wins over center placement.
        if (shouldSpawnOnBorders())
        {
            xPos = (currentMountainSpawnerIndex == 1
                ? mountainSpawners[currentMountainSpawnerIndex].rightLoc.position.x
                : mountainSpawners[currentMountainSpawnerIndex].leftLoc.position.x);
        }

        float yPos = 0f;
        // The first mountain always starts at baseFirstSpawn height and the spawner's left edge;
        // later ones stack above the previous mountain's victimSpawnPoint plus the gap.
        if (dynamicMountains.Count == 0)
        {
            yPos = baseFirstSpawn.position.y;
            xPos = mountainSpawners[currentMountainSpawnerIndex].leftLoc.position.x;
        }
        else
        {
            yPos = dynamicMountains[dynamicMountains.Count - 1].victimSpawnPoint.position.y + this.getNextMountainYMargin();
        }

        // The index moves on here, and a special prefab advances it once more below.
        currentMountainSpawnerIndex = (currentMountainSpawnerIndex + 1) % mountainSpawners.Length;


        bool hasDestLanding = false;
        DynamicMountain prefb = null;
        // Once victimGenerated equals victimsToCollect, the next mountain is the landing mountain.
        if ((this.victimsToCollect != -1) && (this.victimGenerated == this.victimsToCollect))
        {
            prefb = this.landingMountainPrefab;
            this.victimGenerated++;
            hasDestLanding = true;
        }
        else
        {
            prefb = this.handleSpecialObstacleSpawnersWhenSpawning();
            if (prefb == null)
            {
                prefb = this.getRandomMountainPrefab(side);
                this.victimGenerated++;
            }
            else
            {
                Debug.Log("HAS SPECIAL PREFAB : " + prefb.gameObject.name);
                currentMountainSpawnerIndex = (currentMountainSpawnerIndex + 1) % mountainSpawners.Length;
            }
        }

        // The offset lifts the pivot so that the bottom point, or the base point for the first
        // mountain, lands on yPos.
        float diffHeigth = prefb.getSpawnDifference();

        if (dynamicMountains.Count == 0)
        {
            diffHeigth = prefb.getBaseDiffernece();
        }

        yPos = yPos + diffHeigth;

        var go = PoolManager.Spawn(prefb.gameObject);
        DynamicMountain dynObj = go.GetComponent<DynamicMountain>();
        // A prefab's predefined X overrides every X chosen above.
        if (dynObj.hasPredefinedXPos)
        {
            xPos = dynObj.predefinedPos.x;
        }
        if (hasDestLanding)
        {
            DynamicLandingMountain landingMountain = go.GetComponent<DynamicLandingMountain>();
            // landings needs at least two entries, since slot 1 receives the new destination.
            destLanding = landingMountain.landing;
            landings[1] = destLanding;
        }

        go.transform.position = new Vector3(xPos, yPos, baseFirstSpawn.position.z);
        dynObj.init(this, this);
        // These are external victims, so mountains that spawned their own initial victims get
        // none.
        dynObj.placeVictims(this.currentMaxVictims);
        // add the victims to the chopper...

        if (currentChopper != null && currentChopper.needsVictims())
        {
            // Victims are handed to the chopper only while it reports needing them.
            Debug.Log("Handling generated victims: " + dynObj.getVictimsNumber());
            for (int i = 0; i < dynObj.getVictimsNumber(); i++)
            {
                currentChopper.addVictim(dynObj.getVictim(i));
            }
        }

        dynamicMountains.Add(dynObj);
        this.handleMountainGenerated();
    }

    /// <summary>
    /// After each mountain, every active emitter is told about it, those not preparing emit, and
    /// the list is rebuilt without the ones to remove, which are cleared. Building a new list
    /// avoids removing entries while iterating.
    /// </summary>
    protected void handleMountainGenerated()
    {
        this.obstaclesGenerated++;
        for (int i = 0; i < this.currentSpecialEmitters.Count; i++)
        {
            this.currentSpecialEmitters[i].handleMountainGenerated();
        }
        for (int i = 0; i < this.currentSpecialEmitters.Count; i++)
        {
            if (!this.currentSpecialEmitters[i].isPreparing())
            {
                this.currentSpecialEmitters[i].emittObstacle();
            }
        }
        List<SpecialObstacleEmiter> emittersList = new List<SpecialObstacleEmiter>();
        for (int i = 0; i < this.currentSpecialEmitters.Count; i++)
        {
            if (!this.currentSpecialEmitters[i].shouldBeRemoved())
            {
                emittersList.Add(currentSpecialEmitters[i]);
            }
            else
            {
                this.currentSpecialEmitters[i].clear();
            }
        }
        currentSpecialEmitters = emittersList;
    }


    /// <summary>
    /// Emitters are checked in order. The first qualifying one that acts as a mountain returns its
    /// prefab at once, so later emitters go unchecked on this call. Other qualifying emitters start
    /// preparing and join the active list only once.
    /// </summary>
    protected DynamicMountain handleSpecialObstacleSpawnersWhenSpawning()
    {
        for (int i = 0; i < this.specialsEmitters.Length; i++)
        {
            if (this.specialsEmitters[i].shouldUseObstacleEmitter(this.currentPointResult, this.obstaclesGenerated,
                gameEngine.getTimePlay()))
            {
                if (this.specialsEmitters[i].useAsDynamicMountain())
                {
                    return this.specialsEmitters[i].getDynamicMountainPrefab();
                }
                else
                {
                    this.specialsEmitters[i].startPreparation();
                    if (!this.currentSpecialEmitters.Contains(this.specialsEmitters[i]))
                        this.currentSpecialEmitters.Add(this.specialsEmitters[i]);
                }
            }
        }

        return null;
    }



    /// <summary>
    /// Draws from the side's list without replacement and refills both lists when that side is
    /// empty. One matching copy is also removed from the other side, so the two sides share the
    /// draw. Eligibility by victimGenerated is only rechecked at refill.
    /// </summary>
    protected DynamicMountain getRandomMountainPrefab(int side)
    {
        if (this.obstaclesLists == null || this.obstaclesLists[side].Count == 0)
        {
            this.prepareObstaclesList();
        }
        int index = UnityEngine.Random.Range(0, this.obstaclesLists[side].Count);
        DynamicMountain ret = obstaclesLists[side][index];
        obstaclesLists[side].RemoveAt(index);

        int otherSide = (side + 1)%2;
        if (obstaclesLists[otherSide].Contains(ret))
        {
            obstaclesLists[otherSide].Remove(ret);
        }
        return ret;
    }

    protected void prepareObstaclesList()
    {
        this.obstaclesLists = new List<DynamicMountain>[2];
        this.obstaclesLists[0] = new List<DynamicMountain>();
        this.obstaclesLists[1] = new List<DynamicMountain>();
        for (int i = 0; i < this.mountainsPrefabs.Length; i++)
        {
            // Example: minimalPointsToSpawn 3 with maximalPointsToSpawn 8 includes the prefab
            // while victimGenerated is 4 to 7; -1 and -1 include it at every refill.
            if (this.victimGenerated > this.mountainsPrefabs[i].minimalPointsToSpawn)
            {
                if (this.mountainsPrefabs[i].maximalPointsToSpawn == -1 ||
                    this.mountainsPrefabs[i].maximalPointsToSpawn > victimGenerated)
                {
                    for (int ii = 0; ii < this.mountainsPrefabs[i].numberInList; ii++)
                    {
                        if (this.mountainsPrefabs[i].sideSupported[0])
                        {
                            this.obstaclesLists[0].Add(this.mountainsPrefabs[i]);
                        }
                        if (this.mountainsPrefabs[i].sideSupported[1])
                        {
                            this.obstaclesLists[1].Add(this.mountainsPrefabs[i]);
                        }
                    }
                }
            }
        }
    }


    public override void handleLevel()
    {
        base.handleLevel();
        handleSpawningNewMountain();
    }

    public override void handleLevelStarted()
    {
        Debug.Log("Starting water!");
        // Unlike the base, this assumes water is set, and it also starts the camera moving.
        this.water.startMove(this.cameraBottomPoint);

        gameEngine.startCameraMove();
        this.gameEngine.hideHglight();
    }


    public override void changePoints(Chopper chop, int val)
    {
        base.changePoints(chop, val);
        handleChangeSpeed(val);
    }

    protected virtual void setChopperSpeed(float helicopterSpeed)
    {
        currentChopper.setCurrentFlySpeed(helicopterSpeed);
    }

    /// <summary>
    /// Trace with defaults: the first point (tally 1) keeps speed 1, sets camera speed 1 - 0.5 =
    /// 0.5 and drops the factor to 0.49; the second point raises speed to 1.05, giving camera speed
    /// 1.05 - 0.49 = 0.56. The camera trails the helicopter by a gap that shrinks while it is above
    /// minCameraSpeedDifference.
    /// </summary>
    protected void handleChangeSpeed(int val)
    {
        if (this.currentPointResult == 0 || this.currentPointResult == 1)
        {
        }
        else
        {
            helicopterSpeed *= this.heliSpeedIncreaseFactors[currentChangeValIndex];
            this.setChopperSpeed(helicopterSpeed);
        }
        currentCameraSpeed = helicopterSpeed - currentCameraSpeedFactor;

        if (currentCameraSpeedFactor > minCameraSpeedDifference)
        {
            currentCameraSpeedFactor = currentCameraSpeedFactor - cameraDifferences[currentChangeValIndex];
        }

        Debug.Log("NEW SPEED: " + currentCameraSpeed + " diff " + currentCameraSpeedFactor );

        // The stage advances once camera speed exceeds its threshold and stops at the last entry.
        if (currentCameraSpeed > changeFactorVals[currentChangeValIndex] &&
            currentChangeValIndex < changeFactorVals.Length - 1)
        {
            currentChangeValIndex++;
        }
        // Camera and water always get the same speed.
        gameEngine.cameraMoving.setSpeed(currentCameraSpeed);
        this.water.setSpeed(currentCameraSpeed);
    }
}
