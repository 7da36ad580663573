/*
 * Runs one helicopter level: it swaps in the chosen landing, places the chopper, drives decoration
 * generators, scrolling mountains and special emitters, and keeps the tally of collected victims
 * that decides when the chopper may land. init must run first, since it creates the mountain and
 * emitter lists that the per-frame handlers walk. Points arrive through changePoints, and reaching
 * victimsToCollect calls handleDestPointsAchieved. That sets shouldLand, so handleLanded accepts a
 * touchdown on destLanding and finishes the level. Start, finish and death are forwarded to the
 * GameEngine and also start or stop the water.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ChopperLevel : MonoBehaviour, MountainContainer
{
    public bool expertLevel;

    public AudioClip music;

    public Landing initialLanding;
    public Landing destLanding;
    public Landing[] landings;

    protected GameEngine gameEngine;

    /// <summary>
    /// Set once the victim target is reached; handleLanded refuses to finish the level until it is
    /// true, and setScore resets it.
    /// </summary>
    protected ObscuredBool shouldLand = false;

    /// <summary>
    /// Victims collected by currentChopper in this run; changePoints compares it for equality with
    /// victimsToCollect.
    /// </summary>
    protected ObscuredInt currentPointResult;
    public int victimsToCollect; // -1 means endless!
    protected Chopper currentChopper;

    public bool cameraFollow = true;
    public bool cameraMoving;

    public DecorationsGenerator[] decorationGenerators;
    public SpecialObstacleEmiter[] specialsEmitters;

    public Transform removeMountainPosition;
    /// <summary>
    /// Active subset of specialsEmitters; the base class only creates it empty and walks it, and
    /// subclasses fill it.
    /// </summary>
    protected List<SpecialObstacleEmiter> currentSpecialEmitters;
    public MovingInsideCameraObject[] movingCameraObjects;
    public Transform initialElementToHiglight;
    public Vector3 higlightDelta = new Vector3(0f, 0.3f, 0f);
    public float initialHiglightTime = 3f;
    /// <summary>
    /// Mountains this level advances; each one leaves the list through handleMountainRemoved when
    /// it is cleared.
    /// </summary>
    protected List<DynamicMountain> dynamicMountains;
    public DeathArea deathArea;
    public float maxFollowHeight = 10f;
    public MovingWater water;
    public Transform cameraBottomPoint;

    public ObscuredString iosLeaderboard = String.Empty;
    public ObscuredString androidLeaderboard = String.Empty;

    /// <summary>
    /// Vertical distance between the camera and the destination landing beyond which the chopper is
    /// told to look up or down.
    /// </summary>
    protected float higlightLandingDelta = 5f;


    protected GameManager gameManager;

    public string levelTitle = "EASY TAKE OFF";
    public string hint = String.Empty;

    public ObscuredString levelKey = "sdfs1fsdfsdf";

    public bool leftOriented = false;
    public CollectedAction[] actions;

    /// <summary>
    /// Order matters: gameManager is needed by initLandings, and initLandings must swap the landing
    /// before initChopper parents the chopper to it. The emitter and mountain lists are created
    /// here, so handleLevel, handleEnvironment and clear must not run before init.
    /// </summary>
    public virtual void init(GameEngine main, Chopper chop)
    {
        gameEngine = main;
        gameManager = GameManager.getGameManager();
        // create the new platforms...
        this.initLandings();
        this.initChopper(chop);
        for (int i = 0; i < movingCameraObjects.Length; i++)
        {
            // Each moving camera object is tied to the engine's moving camera transform.
            movingCameraObjects[i].setRelativeObject(gameEngine.cameraMoving.transform);
        }

        this.initDecorations();
        this.currentSpecialEmitters = new List<SpecialObstacleEmiter>();
        if (this.deathArea != null)
        {
            this.deathArea.initLevel(this);
        }

        this.dynamicMountains = new List<DynamicMountain>();

        if (this.initialElementToHiglight != null)
        {
            // The optional start highlight sits higlightDelta above its target and disappears
            // after initialHiglightTime seconds.
            gameEngine.showHiglightForTime(this.initialElementToHiglight.position + this.higlightDelta, this.initialElementToHiglight, this.initialHiglightTime);
        }
    }

    /// <summary>
    /// The base level pays 10 whatever the star count.
    /// </summary>
    public virtual int getMoneyForStars(int stars)
    {
        return 10;
    }

    /// <summary>
    /// Marks the first victim (index 0) of the mountain at mountainIndex as collected; an index
    /// past the end is ignored.
    /// </summary>
    public void setVictimCollected(Chopper chop, int mountainIndex)
    {
        if (this.dynamicMountains.Count > mountainIndex)
            this.dynamicMountains[mountainIndex].setVictimCollected(0, chop);
    }

    public virtual void notifyCollectedFromMountain(Chopper chop, DynamicMountain mount)
    {
    }

    public string getLeaderboardId()
    {
        return this.androidLeaderboard;
    }

    public void notifyChopperStateChanged(Chopper chopper, ChopperState st, float speed)
    {
        gameEngine.notifyChopperStateChanged(chopper, st, speed);
    }

    protected virtual void initChopper(Chopper chop)
    {
        currentChopper = chop;
        // Parenting to the start landing makes the chopper move with it until it is reparented.
        currentChopper.transform.parent = this.initialLanding.transform;
        currentChopper.init(this);
        currentChopper.setPosition(this.initialLanding.chopperSpawnPoint.position);
        if (this.leftOriented)
        {
            currentChopper.setModelScale(Direction.LEFT, false);
        }
    }
    /// <summary>
    /// Replaces the scene's placeholder landing with an instance of the GameManager's current
    /// landing prefab, at the same position and parent. References to the placeholder in
    /// destLanding and landings are redirected to the new landing before the placeholder is
    /// destroyed, so no field is left pointing at the destroyed object.
    /// </summary>
    protected virtual void initLandings()
    {
        GameObject landingObject = (GameObject) GameObject.Instantiate(this.gameManager.getCurrentLandingPrefab());
        landingObject.transform.position = this.initialLanding.transform.position;
        landingObject.transform.parent = this.initialLanding.transform.parent;
        Landing landing = landingObject.GetComponent<Landing>();
        if (this.initialLanding == this.destLanding)
        {
            destLanding = landing;
        }
        for (int j = 0; j < this.landings.Length; j++)
        {
            if (this.landings[j] == this.initialLanding)
            {
                this.landings[j] = landing;
            }
        }
        Destroy(this.initialLanding.gameObject);
        this.initialLanding = landing;
    }

    public void setScore(int val)
    {
        this.currentPointResult = 0;
        this.shouldLand = false;
    }

    public string getLevelTitle()
    {
        return this.levelTitle;
    }

    public void showHiglight(Vector3 position, Transform parent)
    {
        gameEngine.showHiglight(position, parent);
    }

    public void handleLostVictim()
    {
        gameEngine.handleLostVictim();
    }


    protected void initDecorations()
    {
        for (int i = 0; i < this.decorationGenerators.Length; i++)
        {
            this.decorationGenerators[i].init(this);
        }
    }

    protected void spawnDecorations()
    {
        for (int i = 0; i < this.decorationGenerators.Length; i++)
        {
            this.decorationGenerators[i].handleGenerator();
        }
    }

    /// <summary>
    /// Decorations are generated on every call, while the level's mountains are advanced only when
    /// isWaiting is true.
    /// </summary>
    public virtual void handleEnvironment(bool isWaiting)
    {
        this.spawnDecorations();
        if (isWaiting)
        {
            this.handleDynamicMountains();
        }
    }

    protected void randomizeLandings()
    {
    }

    public virtual bool hasTimeResult()
    {
        return true;
    }

    public virtual bool hasPointResult()
    {
        return true;
    }

    public int getCurrentPoints()
    {
        return this.currentPointResult;
    }

    public int getDestPoints()
    {
        return this.victimsToCollect;
    }

    public virtual int getStarsForTime(float time)
    {
        return 3;
    }

    /// <summary>
    /// Returns true and finishes the level only when the target was reached, land is the
    /// destination and the chopper is alive; any other touchdown returns false and changes nothing.
    /// </summary>
    public bool handleLanded(Landing land)
    {
        if (this.shouldLand && (land == this.destLanding) && !this.currentChopper.Dead())
        {
            Debug.Log("finished!");
            this.gameEngine.hideHglight();
            this.handleFinishedLevel();
            return true;
        }
        else
        {
            return false;
        }
    }

    protected void handleFinishedLevel()
    {
        this.currentChopper.setFinished();
        this.onLevelFinished();
    }

    /// <summary>
    /// Subclasses override this to change what finishing does; the base also stops the water if the
    /// level has one.
    /// </summary>
    protected virtual void onLevelFinished()
    {
        gameEngine.handleGameFinished();
        if (this.water != null)
        {
            this.water.stop();
        }
    }

    public virtual void onPlayerDied(Chopper player)
    {
        gameEngine.handlePlayerDied(player);
        if (this.water != null)
        {
            this.water.stop();
        }
    }

    public virtual bool isEndless()
    {
        return false;
    }

    /// <summary>
    /// Hides the start highlight and starts the water, with cameraBottomPoint as its reference.
    /// </summary>
    public virtual void handleLevelStarted()
    {
        this.gameEngine.hideHglight();
        if (this.water != null)
        {
            this.water.startMove(this.cameraBottomPoint);
        }
    }

    protected void handleSpecialEmitters()
    {
        for (int i = 0; i < this.currentSpecialEmitters.Count; i++)
        {
            this.currentSpecialEmitters[i].handleEmitter();
        }
    }

    public void handleMountainRemoved(DynamicMountain m)
    {
        this.dynamicMountains.Remove(m);
    }

    protected void handleDynamicMountains()
    {
        for (int i = 0; i < dynamicMountains.Count; i++)
        {
            dynamicMountains[i].handleMountain();
        }
    }

    /// <summary>
    /// Clears every decoration generator and every active emitter, then empties dynamicMountains.
    /// </summary>
    public virtual void clear()
    {
        for (int i = 0; i < this.decorationGenerators.Length; i++)
        {
            this.decorationGenerators[i].clear();
        }

        for (int i = 0; i < currentSpecialEmitters.Count; i++)
        {
            currentSpecialEmitters[i].clear();
        }

        // Each mountain's clear calls back handleMountainRemoved, which shrinks the list, so
        // always taking element 0 empties it without skipping entries.
        while (dynamicMountains.Count > 0)
        {
            dynamicMountains[0].clear();
        }
    }



    /// <summary>
    /// With no preset destination, a random entry of landings is chosen.
    /// </summary>
    protected virtual void handleDestPointsAchieved()
    {
        // From here on, handleLanded can finish the level.
        this.shouldLand = true;
        if (destLanding == null)
        {
            destLanding = landings[UnityEngine.Random.Range(0, landings.Length)];
        }

        this.gameEngine.allVictimsCollected();
        // The highlight sits at the landing plus the landing's own highlight offset and fades
        // after initialHiglightTime.
        gameEngine.showHiglightForTime(this.destLanding.transform.position + this.destLanding.getHiglightDiff(),
            this.destLanding.transform, this.initialHiglightTime);
        this.destLanding.showHiglight(true);
        // Direction hint by height, with higlightLandingDelta 5: camera at y 20 and landing at y
        // 12 gives 8 > 5, so showDown; a landing at y 27 gives -7 < -5, so showUp; within ±5 no
        // hint is shown.
        if (gameEngine.cameraFollow.transform.position.y - destLanding.transform.position.y > this.higlightLandingDelta)
        {
            this.currentChopper.showDown();
        }
        else
        {
            if (gameEngine.cameraFollow.transform.position.y - destLanding.transform.position.y < -this.higlightLandingDelta)
            {
                this.currentChopper.showUp();
            }
        }
    }



    /// <summary>
    /// Only points from currentChopper change the tally and trigger collected actions, yet the
    /// engine hears about every chopper's collection.
    /// </summary>
    public virtual void changePoints(Chopper chopper, int val)
    {
        if (chopper == this.currentChopper)
        {
            this.currentPointResult += val;
            this.checkCollectedActions();
        }

        this.gameEngine.onVictimCollected(chopper);
        // Equality makes the target fire once, on the exact step that reaches it; with
        // victimsToCollect at -1, a tally that grows from 0 never matches.
        if (chopper == this.currentChopper && this.currentPointResult == this.victimsToCollect)
        {
            this.handleDestPointsAchieved();
        }
    }

    /// <summary>
    /// Every action receives the updated tally and decides for itself whether to act.
    /// </summary>
    protected void checkCollectedActions()
    {
        for (int i = 0; i < this.actions.Length; i++)
        {
            this.actions[i].checkPerformAction(this.currentPointResult, this);
        }
    }

    /// <summary>
    /// Advances all mountains first, then the active emitters.
    /// </summary>
    public virtual void handleLevel()
    {
        this.handleDynamicMountains();
        this.handleSpecialEmitters();
    }
}
