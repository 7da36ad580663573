/*
 * Drives one player or AI-controlled helicopter: flight, falling, boost, collisions, landing,
 * lives, respawn blinking, sinking after death, and the light that shows when a victim is near.
 * Input code calls fly or handleFall each frame, and Update runs the timed effects (ghost
 * interpolation, victim light, respawn blinking, sinking). State changes are reported to the
 * ChopperLevel given through init, so init must be called before flying, colliding or dying. A
 * collision or landing moves the chopper between flying, hit, respawning, dead and landed. Rotor
 * components and the AudioSource pitch follow currentSpeed through applyPitch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Chopper : MonoBehaviour
{
    /// <summary>
    /// Remaining hits; obstacle contacts decrement it and the chopper dies when it reaches zero.
    /// </summary>
    public int lives = 1;
    public int price = 100;
    public int capacity = 3;
    protected float leftScale;
    protected float rightScale;
    public PlayerColor playerColor;
    public Transform model;
    protected float currentSpeed;
    public float initialSpeed = 1f;
    protected float flySpeed = 1f;
    protected bool grounded = true;
    protected bool speedZeroed;
    public float speedChangeDelta = 1f;
    public float speedChangeDeltaFall = 1.1f;
    public AudioClip chopperClip;
    public GameObject[] explosionPrefab;
    protected bool died;
    protected ChopperLevel level;
    public float basicPitch = 1f;
    protected bool finished;
    public RotorScale[] rotorsScale;
    public RotateRotor[] rotorsRotate;
    protected Direction currentDir = Direction.RIGHT;
    protected Quaternion defaultRotation = Quaternion.Euler(0, 0, 0);
    protected Vector3 flyLeftVector = new Vector3(-1f, 1f, 0f);
    protected Vector3 flyRightVector = new Vector3(1f, 1f, 0f);
    public AudioClip boostClip;
    public AudioSource boostSource;
    protected bool prevBoost;
    protected bool enginesStarted;
    protected float smoothSpeed = 5f;
    protected bool isAIMoved;
    protected Vector3 destMovePosition;
    protected bool notDieFromHit;
    protected bool respawning;
    protected float respawnStartTime;
    protected float lastBlinkTime;
    protected float respawnDistance = 2f;
    protected float respawnTime = 2f;
    protected float blinkTimeout = 0.5f;
    public AudioClip[] dieClip;
    protected bool hasBoost;
    protected bool skipUpdate;
    protected Vector3 prevPosition;
    protected float startShiftTime;
    protected float shiftFactor;
    public UIPanel higlightUp;
    public UIPanel higlightDown;
    protected float higlightTime = 2f;
    /// <summary>
    /// Position offsets added to explosions, indexed like explosionPrefab and dieClip: index 0 is
    /// the obstacle explosion, index 1 the sinking one.
    /// </summary>
    protected Vector3[] explosionDelta = new Vector3[] { new Vector3(0f, 0f, -5f), new Vector3(0f, -0.3f, 0.1f) };
    public bool canHaveBoost = true;
    protected bool sinking;
    protected float sign;
    protected float sinkSpeed = 3f;
    protected float sinkRotateSpeed = 90f;
    protected float sinkingTime = 5f;
    protected float sinkingElapsedTime;
    public ParticleSystem smokeEmitter;
    protected GameManager gameManager;
    protected int lastConsumedVictimObstacleIndex = -1;
    protected float hitStrength = 500f;
    protected bool hitted;
    protected float hitTime = 0.5f;
    protected float hitDistance = 1.5f;
    public float showLightDistance = 0.5f;
    public LightObject lightObject;
    /// <summary>
    /// Victims this chopper can still collect, used only to decide whether the proximity light
    /// shows.
    /// </summary>
    protected List<Victim> victimsToCollect;
    public AudioClip lightClip;
    public float boostModifier = 2f;
    protected bool handleCollistionStay;

    /// <summary>
    /// currentState and prevState are compared after each move so the level is notified only when
    /// the state actually changes.
    /// </summary>
    protected ChopperState currentState = ChopperState.LANDED_RIGHT;
    protected ChopperState prevState = ChopperState.LANDED_RIGHT;

    private void Awake()
    {
        // Model x-scale of -1 mirrors the sprite to face left; 1 faces right.
        this.leftScale = -1f;
        this.rightScale = 1f;
        this.currentSpeed = 1f;
        this.flySpeed = this.initialSpeed;
        this.switchSmoke(false);
    }

    /// <summary>
    /// Runs each frame from Update after makeExplosion(1) starts a sink: the chopper drops
    /// sinkSpeed units and turns sinkRotateSpeed * sign degrees per second, e.g. 3 units/s for 5 s
    /// is a 15 unit drop.
    /// </summary>
    protected void handleSinking()
    {
        if (this.sinking)
        {
            sinkingElapsedTime += Time.deltaTime;
            this.transform.position -= Vector3.up * Time.deltaTime * sinkSpeed;
            this.transform.Rotate(0, 0, Time.deltaTime * sinkRotateSpeed * sign);

            if (sinkingElapsedTime >= sinkingTime)
            {
                this.sinking = false;
            }
        }
    }

    public bool needsVictims()
    {
        return lightObject != null;
    }

    /// <summary>
    /// Replaces any previous list with every Victim found under the level's transform, including
    /// inactive-filtered results as GetComponentsInChildren returns them.
    /// </summary>
    public void initVictims(Transform parentLevel)
    {
        victimsToCollect = new List<Victim>();
        victimsToCollect.AddRange(parentLevel.GetComponentsInChildren<Victim>());
        Debug.Log("Initiated victs: " + victimsToCollect.Count);
    }

    public void addVictim(Victim v)
    {
        if (this.victimsToCollect == null)
        {
            this.victimsToCollect = new List<Victim>();
        }
        this.victimsToCollect.Add(v);
    }

    /// <summary>
    /// Finds the smallest 2D distance to any collectable victim; if it is below showLightDistance
    /// the light is shown, otherwise hidden. The light clip plays only on the hidden-to-visible
    /// transition, so it does not repeat every frame. With showLightDistance 0.5, a victim 0.4 away
    /// shows the light and one 0.6 away hides it.
    /// </summary>
    protected void handleNearestVictim()
    {
        if (this.needsVictims())
        {
            if (victimsToCollect != null && victimsToCollect.Count > 0)
            {
                float currDist = float.MaxValue;
                float dist = 0f;

                for (int i = 0; i < victimsToCollect.Count; i++)
                {
                    if (victimsToCollect[i] != null && victimsToCollect[i].canBeCollected())
                    {
                        dist = Vector2.Distance(transform.position, victimsToCollect[i].transform.position);
                        if (dist < currDist)
                        {
                            currDist = dist;
                        }
                    }
                }

                if (currDist < this.showLightDistance)
                {
                    if (this.lightObject != null && !this.lightObject.isVisible())
                    {
                        this.lightObject.showLight();
                        if (this.gameManager.isPlayingSound())
                        {
                            this.boostSource.clip = this.lightClip;
                            this.boostSource.Play();
                        }
                    }
                }
                else
                {
                    if (this.lightObject != null && this.lightObject.isVisible())
                    {
                        this.lightObject.hideLight();
                    }
                }
            }
            else
            {
                if (this.lightObject != null && this.lightObject.isVisible())
                {
                    this.lightObject.hideLight();
                }
            }
        }
    }

    protected void switchSmoke(bool flag)
    {
        // Comparing with the current emission state avoids restarting the particle system every
        // frame while fly keeps calling this.
        if (this.smokeEmitter != null && this.smokeEmitter.enableEmission != flag)
        {
            this.smokeEmitter.enableEmission = flag;

            if (flag)
            {
                this.smokeEmitter.Play();
            }
        }
    }

    public bool Dead()
    {
        return this.died;
    }

    /// <summary>
    /// Coroutine that applies show or dismiss to the panel after the given delay; showUp and
    /// showDown use it to dismiss their highlight after higlightTime.
    /// </summary>
    public IEnumerator scheduledHiglightForTime(UIPanel high, float time, bool show)
    {
        yield return new WaitForSeconds(time);
        this.showHighlight(high, show);
    }

    public void showUp()
    {
        this.showHighlight(higlightUp, true);
        StartCoroutine(scheduledHiglightForTime(higlightUp, higlightTime, false));
    }

    public void showDown()
    {
        this.showHighlight(higlightDown, true);
        StartCoroutine(scheduledHiglightForTime(higlightDown, higlightTime, false));
    }

    protected void showHighlight(UIPanel high, bool show)
    {
        if (high == null)
        {
            return;
        }

        if (show)
        {
            high.gameObject.SetActive(true);
            high.BringIn();
        }
        else
        {
            high.Dismiss();
        }
    }

    private void Start()
    {
        this.gameManager = GameManager.getGameManager();
        this.startEngines(true);
        // Hit-and-survive handling on sustained contact is enabled only when the chopper starts
        // with more than one life.
        this.handleCollistionStay = this.lives > 1;
    }

    public bool canMove()
    {
        return !this.died && !this.finished && !this.respawning;
    }

    public void setNotDieFromHit(bool flag)
    {
        this.notDieFromHit = flag;
    }

    public void setPosition(Vector3 pos)
    {
        this.transform.position = pos;
        // Also resets the AI target so Update's interpolation does not pull the chopper back
        // toward an old destination.
        this.destMovePosition = this.transform.position;
    }

    /// <summary>
    /// Acts only when the engine state changes; forced is passed to RotorScale so it keeps
    /// animating even when shouldAnimate is false.
    /// </summary>
    public virtual void startEngines(bool flag, bool forced = false)
    {
        if (this.enginesStarted != flag)
        {
            foreach (RotorScale rot in this.rotorsScale)
            {
                rot.setMoving(flag, forced);
            }

            foreach (RotateRotor rot in this.rotorsRotate)
            {
                rot.setMoving(flag);
            }

            if (flag)
            {
                this.playEngines();
            }
            else
            {
                this.audio.Stop();
            }
            this.enginesStarted = flag;
        }
    }

    protected void playEngines()
    {
        if (gameManager != null && this.gameManager.isPlayingSound())
        {
            this.audio.clip = this.chopperClip;
            this.audio.pitch = this.basicPitch;
            this.audio.loop = true;
            this.audio.Play();
        }
    }

    protected void playBoost()
    {
        if (this.gameManager.isPlayingSound())
        {
            this.boostSource.clip = this.boostClip;
            this.boostSource.Play();
        }
    }

    public float getCurrentFlySpeed()
    {
        return this.flySpeed;
    }

    public void setCurrentFlySpeed(float val)
    {
        this.flySpeed = val;
    }

    public void init(ChopperLevel lev)
    {
        this.level = lev;
    }

    /// <summary>
    /// Survivable hit: plays explosion 0 at the contact without hiding the model, drops boost and
    /// speed, and pushes the chopper away from the contact by hitDistance times the offset.
    /// Example: chopper at (2,0), contact at (1,0), offset (1,0), new position (3.5,0). hitted then
    /// blocks further life loss until hitTime passes.
    /// </summary>
    protected void handleHit(Vector2 hitPoint)
    {
        Debug.Log("Handle hit!");
        this.makeExplosion(0, new Vector3(hitPoint.x, hitPoint.y, this.transform.position.z), false);

        hasBoost = false;
        currentSpeed = this.initialSpeed;

        Vector3 dir = transform.position - new Vector3(hitPoint.x, hitPoint.y, this.transform.position.z);
        transform.position = transform.position + dir * hitDistance;
        this.hitted = true;
        respawnStartTime = Time.time;
    }

    /// <summary>
    /// Respawn hit used when notDieFromHit is set: engines stop, the chopper is pushed
    /// respawnDistance times the offset from the contact, the model is hidden, and
    /// handleRespawningAndBlinking restores it after respawnTime.
    /// </summary>
    protected void handleHitAndRespawn(Vector2 hitPoint)
    {
        this.startEngines(false);
        this.makeExplosion(0, this.transform.position);

        hasBoost = false;
        currentSpeed = this.initialSpeed;

        this.respawning = true;
        this.respawnStartTime = Time.time;
        Vector3 dir = this.transform.position - new Vector3(hitPoint.x, hitPoint.y, this.transform.position.z);
        this.transform.position = this.transform.position + dir * this.respawnDistance;
        this.model.gameObject.SetActive(false);
        this.lastBlinkTime = Time.time;
        this.currentState = ChopperState.RESPAWNING;

        if (!isAIMoved)
        {
            this.level.notifyChopperStateChanged(this, this.currentState, currentSpeed);
        }
    }

    /// <summary>
    /// While respawning the model toggles every blinkTimeout, so with 2 s and 0.5 s it flips about
    /// four times before being shown and the engines restart. Separately, hitted clears hitTime
    /// after handleHit, reusing respawnStartTime, and the engine loop resumes.
    /// </summary>
    protected void handleRespawningAndBlinking()
    {
        if (this.respawning)
        {
            if (Time.time - this.respawnStartTime > this.respawnTime)
            {
                this.respawning = false;
                this.model.gameObject.SetActive(true);
                this.startEngines(true);
            }
            else
            {
                if (Time.time - this.lastBlinkTime > this.blinkTimeout)
                {
                    this.lastBlinkTime = Time.time;

                    if (this.model.gameObject.activeInHierarchy)
                    {
                        this.model.gameObject.SetActive(false);
                    }
                    else
                    {
                        this.model.gameObject.SetActive(true);
                    }
                }
            }
        }

        if (this.hitted && Time.time - this.respawnStartTime > this.hitTime)
        {
            this.hitted = false;
            this.playEngines();
        }
    }

    /// <summary>
    /// Shares the engine AudioSource, so looping is turned off and pitch reset to play the die clip
    /// once at normal pitch. Index 0 with blink hides the model; index 1 starts sinking with a
    /// random turn factor between about 0.5 and 1.5 in either direction and disables the model's
    /// collider.
    /// </summary>
    protected void makeExplosion(int index, Vector3 pos, bool blink = true)
    {
        this.audio.pitch = 1f;
        this.audio.loop = false;
        this.playClip(this.dieClip[index]);

        GameObject expl = (GameObject)GameObject.Instantiate(this.explosionPrefab[index]);
        expl.transform.position = pos + this.explosionDelta[index];

        if (index == 0 && blink)
        {
            this.model.gameObject.SetActive(false);
        }
        else
        {
            if (index == 1)
            {
                sign = UnityEngine.Random.value > 0.5f ? 0.5f + UnityEngine.Random.value : -0.5f - UnityEngine.Random.value;
                sinkingElapsedTime = 0f;
                sinking = true;
                Collider2D coll = this.model.GetComponentInChildren<Collider2D>();
                coll.enabled = false;
            }
        }
    }

    /// <summary>
    /// Marks the chopper dead, clears highlights and boost, and optionally tells the level. The
    /// smoke emitter is detached so it outlives the chopper and is destroyed after 3 s. With
    /// showExplosion the chopper object is destroyed after 1 s; otherwise only the engines stop.
    /// </summary>
    public void handleDied(bool showExplosion, int explosionIndex, bool notifyEngine = true)
    {
        switchSmoke(false);
        if (this.smokeEmitter != null)
        {
            this.smokeEmitter.transform.parent = null;
            GameObject.Destroy(this.smokeEmitter.gameObject, 3f);
        }

        this.showHighlight(higlightDown, false);
        this.showHighlight(higlightUp, false);
        this.hasBoost = false;
        this.died = true;

        if (notifyEngine)
        {
            this.level.onPlayerDied(this);
        }

        if (showExplosion)
        {
            this.makeExplosion(explosionIndex, this.transform.position);

            GameObject.Destroy(this.gameObject, 1f);
        }
        else
        {
            this.handleFinalLanded();
        }
    }

    public float getCurrentMoveSpeed()
    {
        // With boostModifier 2 and currentSpeed 1.5, a boosting chopper reports 3.
        return this.hasBoost ? this.currentSpeed * boostModifier : this.currentSpeed;
    }

    /// <summary>
    /// Takes off from a landing: speed resets to flySpeed, speedZeroed is cleared so the next fall
    /// resets speed again, and the chopper is detached from the landing it was parented to. Smoke
    /// shows only on the last life.
    /// </summary>
    public void watch(Direction dir)
    {
        this.currentSpeed = this.flySpeed;
        this.speedZeroed = false;

        this.grounded = false;
        this.switchSmoke(this.lives == 1);
        this.transform.parent = null;
        this.transform.localScale = new Vector3(1f, 1f, 1f);
        this.setModelScale(dir);
    }

    /// <summary>
    /// Mirrors the model and sets a landed state for the new direction; fly and handleFall
    /// overwrite that state right after. wasParented forces the update even when the direction is
    /// unchanged.
    /// </summary>
    public void setModelScale(Direction dir, bool wasParented = false)
    {
        if (dir != this.currentDir || wasParented)
        {
            this.prevState = this.currentState;

            this.currentDir   = dir;
            if (this.currentDir == Direction.LEFT)
            {
                this.model.localScale = new Vector3(this.leftScale, 1f, 1f);
                this.currentState = ChopperState.LANDED_LEFT;
            }
            else
            {
                this.model.localScale = new Vector3(this.rightScale, 1f, 1f);
                this.currentState = ChopperState.LANDED_RIGHT;
            }

            if (this.prevState != this.currentState && !isAIMoved)
            {
                this.level.notifyChopperStateChanged(this, this.currentState, currentSpeed);
            }
        }
    }

    /// <summary>
    /// One frame of powered flight diagonally up in dir. Boost multiplies this frame's speed by
    /// boostModifier and plays the boost clip only when boost turns on. currentSpeed then grows by
    /// speedChangeDelta per second, so with delta 1 it rises from 1 to 3 over two seconds of
    /// flight.
    /// </summary>
    public void fly(Direction dir, bool boost)
    {
        if (this.canMove())
        {
            this.grounded = false;
            this.switchSmoke(this.lives == 1);

            this.setModelScale(dir);

            float realSpeed = currentSpeed;
            bool boostChanged = false;
            if (boost && canHaveBoost)
            {
                hasBoost = true;
                realSpeed = this.boostModifier * realSpeed;

                if (boost != prevBoost)
                {
                    boostChanged = true;
                    this.playBoost();
                }
            }
            else
            {
                hasBoost = false;
            }

            prevBoost = boost;
            prevState = currentState;

            if (dir == Direction.LEFT)
            {
                this.transform.position = this.transform.position + flyLeftVector * realSpeed * Time.deltaTime;
                this.currentState = ChopperState.FLY_LEFT;
            }
            else
            {
                this.transform.position = this.transform.position + flyRightVector * realSpeed * Time.deltaTime;
                this.currentState = ChopperState.FLY_RIGHT;
            }
            currentSpeed = currentSpeed + Time.deltaTime * speedChangeDelta;
            this.applyPitch();

            if (prevState != currentState || boostChanged)
            {
                // The level receives realSpeed, which includes the boost multiplier, so listeners
                // see the actual movement speed.
                this.level.notifyChopperStateChanged(this, this.currentState, realSpeed);
            }
        }
    }

    protected void applyPitch()
    {
        // Pitch follows speed but is held between 0.9 and 2 times basicPitch; with basicPitch 1,
        // speed 1.5 gives 1.5 and speed 3 gives 2. The same value scales rotor animation.
        float pitch = Mathf.Clamp(this.currentSpeed, 0.9f * basicPitch, 2f * basicPitch);
        this.audio.pitch = pitch;

        foreach (RotorScale rot in this.rotorsScale)
        {
            rot.setSpeedFactor(pitch);
        }

        foreach (RotateRotor rot in this.rotorsRotate)
        {
            rot.setSpeedFactor(pitch);
        }
    }

    protected void OnTriggerEnter2D(Collider2D other)
    {
        // AI ghosts never collect victims; only the player's chopper does.
        if (other.gameObject.tag == "collectable" && !this.isAIMoved)
        {
            this.handleCollected(other.gameObject);
        }
    }

    /// <summary>
    /// Only active for multi-life choppers: sustained contact with an obstacle can cost a life once
    /// hitted has cleared, so resting against an obstacle keeps causing hits.
    /// </summary>
    protected void OnCollisionStay2D(Collision2D colis)
    {
        if (this.handleCollistionStay && !this.Dead() && !this.finished) {
            int colObject = colis.collider.gameObject.layer;

            if (colObject == GameEngine.OBSTACLE_LAYER && !this.isAIMoved) {

                if (this.notDieFromHit) {
                    if (!this.respawning) {
                    }
                } else {
                    if (!this.hitted) {

                        lives--;

                        if (lives > 0) {
                            this.handleHit(colis.contacts[0].point);
                        } else {
                            this.handleDied(true, colObject == GameEngine.OBSTACLE_LAYER ? 0 : 1);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Obstacle contact costs a life or kills, water contact always kills, and a landing tagged
    /// contact grounds the chopper. With notDieFromHit set, obstacles and water cause a respawn
    /// instead. AI ghosts ignore damage.
    /// </summary>
    protected void OnCollisionEnter2D(Collision2D colis)
    {
        if (!this.Dead() && !this.finished)
        {
            int colObject = colis.collider.gameObject.layer;

            if (colObject == GameEngine.OBSTACLE_LAYER || colObject == GameEngine.WATER_LAYER)
            {
                if (!isAIMoved) {
                    if (this.notDieFromHit) {
                        if (!this.respawning) {
                            this.handleHitAndRespawn(colis.contacts[0].point);
                        }
                    } else {

                        if (colObject == GameEngine.OBSTACLE_LAYER) {
                            if (!this.hitted) {
                                lives--;

                                if (lives > 0) {
                                    this.handleHit(colis.contacts[0].point);
                                } else {
                                    this.handleDied(true, colObject == GameEngine.OBSTACLE_LAYER ? 0 : 1);
                                }
                            }
                        } else {
                            this.handleDied(true, colObject == GameEngine.OBSTACLE_LAYER ? 0 : 1);
                        }
                    }
                }
            } else if (colis.collider.gameObject.tag == "landing")
            {
                // Landing resets speed to 1 and parents the chopper to the landing so it moves
                // with it; if the level reports this landing as final, the engines stop.
                grounded = true;
                this.switchSmoke(false);
                currentSpeed = 1f;
                if (this.level != null)
                {
                    this.transform.parent = colis.collider.gameObject.transform;

                    if (this.level.handleLanded(colis.collider.gameObject.GetComponent<Landing>()))
                    {
                        this.handleFinalLanded();
                    }
                }
                this.setLandedState();
                this.applyPitch();
            }
        }
    }

    /// <summary>
    /// Used for AI ghosts: stores the target that Update interpolates toward. States ordered before
    /// RESPAWNING in the ChopperState enum face left, the rest face right.
    /// </summary>
    public void setMoveTo(float posX, float posY, float speed, ChopperState state)
    {
        this.destMovePosition = new Vector3(posX, posY, this.transform.position.z);
        this.currentSpeed = speed;
        this.currentState = state;

        if (this.currentState < ChopperState.RESPAWNING)
        {
            this.setModelScale(Direction.LEFT);
        }
        else
        {
            this.setModelScale(Direction.RIGHT);
        }
    }

    public void setAIMoved(bool flag)
    {
        this.isAIMoved = flag;

        if (this.isAIMoved)
        {
            this.makeGhost();
        }
    }

    /// <summary>
    /// Sets every PackedSprite under the model to half alpha so the AI chopper reads as a ghost.
    /// </summary>
    protected void makeGhost()
    {
        PackedSprite[] sprites = this.model.GetComponentsInChildren<PackedSprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            Color col = sprites[i].color;
            Color newCol = new Color(col.r, col.g, col.b, 0.5f);
            sprites[i].SetColor(newCol);
        }
    }

    protected void Update()
    {
        if (this.isAIMoved && !this.Dead() && !this.finished)
        {
            // Lerp by deltaTime * smoothSpeed closes a fixed share of the remaining gap each
            // frame, about 8% at 60 frames per second, so the ghost eases toward its target.
            this.transform.position = Vector3.Lerp(this.transform.position, this.destMovePosition, Time.deltaTime * smoothSpeed);
        }

        this.handleNearestVictim();
        this.handleRespawningAndBlinking();
        this.handleSinking();
    }

    public ChopperState getCurrentState()
    {
        return this.currentState;
    }

    protected void setLandedState()
    {
        if (this.currentDir == Direction.LEFT)
        {
            this.currentState = ChopperState.LANDED_LEFT;
        }
        else
        {
            this.currentState = ChopperState.LANDED_RIGHT;
        }
    }

    /// <summary>
    /// Stops engines and marks the chopper finished, which blocks movement and collision handling.
    /// </summary>
    public void setStopped()
    {
        this.handleFinalLanded();
        this.setFinished();
    }

    protected void handleFinalLanded()
    {
        this.audio.Stop();
        this.startEngines(false);
    }

    public void setNotFinished()
    {
        this.finished = false;
    }

    public void setFinished()
    {
        this.finished = true;
    }

    /// <summary>
    /// Collects a victim if it accepts this chopper, removes it from the light's target list,
    /// reports mountain pickups and points to the level, and hides the light.
    /// </summary>
    protected void handleCollected(GameObject obj)
    {
        Victim vict = obj.GetComponent<Victim>();
        if (vict != null && vict.canBeCollected(this))
        {
            vict.setCollected(this);

            if (this.victimsToCollect != null && this.victimsToCollect.Contains(vict))
            {
                this.victimsToCollect.Remove(vict);
            }

            if (vict.getMountain() != null)
            {
                level.notifyCollectedFromMountain(this, vict.getMountain());
            }

            level.changePoints(this, vict.points);

            if (this.lightObject != null && this.lightObject.isVisible())
            {
                this.lightObject.hideLight();
            }
        }
    }

    protected void playClip(AudioClip clp)
    {
        if (this.audio != null && clp != null && this.gameManager.isPlayingSound())
        {
            this.audio.clip = clp;
            this.audio.Play();
        }
    }

    /// <summary>
    /// One frame of unpowered descent. Subtracting the opposite fly vector moves down and toward
    /// the facing side: facing left, pos - (1,1,0) moves down-left. Speed resets to flySpeed only
    /// on the first fall after watch, then grows by speedChangeDeltaFall per second. applyPitch
    /// runs even when no fall happens.
    /// </summary>
    public void handleFall()
    {
        if (!this.grounded && this.canMove())
        {
            hasBoost = false;

            if (!this.speedZeroed)
            {
                this.currentSpeed = this.flySpeed;
                this.speedZeroed = true;
            }

            prevState = currentState;

            if (currentDir == Direction.LEFT)
            {
                this.transform.position = this.transform.position  - flyRightVector * currentSpeed * Time.deltaTime;
                this.currentState = ChopperState.FALL_LEFT;
            }
            else
            {
                this.transform.position = this.transform.position - flyLeftVector * currentSpeed * Time.deltaTime;
                this.currentState = ChopperState.FALL_RIGHT;
            }

            currentSpeed = currentSpeed + Time.deltaTime * this.speedChangeDeltaFall;

            if (prevState != currentState)
            {
                this.level.notifyChopperStateChanged(this, this.currentState, currentSpeed);
            }
        }
        this.applyPitch();
    }
}
