/*
 * Steers a homing rocket on a flat plane at a target player, retargets it when a player's
 * deflector hits it, and explodes it on the target. FixedUpdate picks a target through
 * GameController when none is set and accelerates speed and turn rate. It then turns toward the
 * target with a turn limit that shrinks near the target and for a while after each deflection, and
 * grows while the target moves slowly. OnTriggerEnter credits kills and assists to the last two
 * deflecting players and calls explode. explode records the team to score, triggers effects and
 * sets rocket flags on GameController.
 */
using UnityEngine;

public class RocketController : MonoBehaviour
{

    //variables needing tweaking in inspector

    public float rocketSpeed = 20f;
    public float rocketTurnSpeed = 2f;
    public float rocketMobilityMultiplier = 1f;
    public float speedAcceleration = 3f;
    public float turnAcceleration = 3f;
    /// <summary>
    /// Starting and reset value of dumbGuideTemp, the divisor that scales turn rate by distance.
    /// </summary>
    public float dumbGuideInitialDist = 15f;
    /// <summary>
    /// Distance from the target below which the distance term of the turn rate clamps to zero.
    /// </summary>
    public float dumbGuideFloorDist = 15f;
    /// <summary>
    /// Upper clamp for dumbGuideTemp as it grows by dumbGuideFactor per second.
    /// </summary>
    public float dumbGuideMaxDist = 60f;
    public float dumbGuideFactor = 4f;
    /// <summary>
    /// Used as the Lerp fraction when decaying dumbGuideDecayingMod each physics step. At 1 the
    /// modifier drops to zero in a single step.
    /// </summary>
    public float tempDumbDecayTime = 1f;

    /// <summary>
    /// Amount added to dumbGuideDecayingMod on each deflection, and the ceiling it is clamped to.
    /// </summary>
    public float tempDumb = 100;

    //max multiplier

    public float maxIdleMultiplier = 4.5f;

    //multipliers

    public float distanceVibrationFactor = 70; //distance for controller vibration
    /// <summary>
    /// Turn-rate factor that drifts toward a value from 1 up to maxIdleMultiplier, higher the
    /// slower the target moves. It is reset to 1 on deflection.
    /// </summary>
    public float targetVelocityJointMultiplier = 1f;
    
    //rigidbody of projectile

    public CameraMovement cameraMovement;
    public GameObject targetGameObject;
    public GameController gameController;
    public Rigidbody rocketBody;

    /// <summary>
    /// Measured from position change per step rather than read from the rigidbody. It feeds effects
    /// and the reticle lead.
    /// </summary>
    public Vector3 currentVelocity;
    public Vector3 currentAcceleration;

    /// <summary>
    /// Set true on each FixedUpdate step while not blown up, and cleared by setNewTarget and
    /// explode.
    /// </summary>
    public bool rocketReady;
    /// <summary>
    /// Set by explode when logicLatch is clear. RocketVFXController reads it to fade the exhaust
    /// and light.
    /// </summary>
    public bool onKillSuccess;
    /// <summary>
    /// While true, FixedUpdate does nothing but advance the timer.
    /// </summary>
    public bool blownUp;

    //declaring quaternion for turning

    Quaternion turnAmount;
    Vector3 lookTarget;

    //details for last hit and an assisting temporary less-dumb guidance

    public GameObject lastHit;
    /// <summary>
    /// Previous value of lastHit, credited with an assist.
    /// </summary>
    public GameObject lastLastHit;
    float dumbGuideDecayingMod;
    /// <summary>
    /// Grows from dumbGuideInitialDist by dumbGuideFactor per second up to dumbGuideMaxDist. Larger
    /// values lower the distance term of the turn rate.
    /// </summary>
    float dumbGuideTemp;
    float rocketTurnSpeedTemp;
    //Because targeting is based on a plane, vertical movement of target makes the rocket inaccurate sometimes.  To counter this, Y position will be fixed at the

    //Y position the rocket started from


    float transformStartingY;

    Collider targetCollider;

    //mechanick to stop the rocket after impact

    bool stop;
    /// <summary>
    /// Lets explosion effects, camera shake and vibration run once until it is cleared after a
    /// target hit or a deflection.
    /// </summary>
    bool logicLatch;

    //position of the standart last update

    Vector3 oldPosition;
    Vector3 oldTargetPos;
    Vector3 oldVelocity;
    Vector3 targetVelocity;

    //time since spawn, to ignore triggers right after spawning

    float timer;

    /// <summary>
    /// Speed and turn rate keep growing each step from the values set here, and both are scaled by
    /// rocketMobilityMultiplier.
    /// </summary>
    public void setNewMobility(float newSpeed, float newTurnSpeed, float newMultiplier)
    {
        rocketSpeed = newSpeed;
        rocketTurnSpeed = newTurnSpeed;
        rocketMobilityMultiplier = newMultiplier;
    }

    public void setNewDelta(float speedAcc, float turnAcc, float newDumbGuideFactor)
    {
        speedAcceleration = speedAcc;
        turnAcceleration = turnAcc;
        dumbGuideFactor = newDumbGuideFactor;
    }

    /// <summary>
    /// Restores only the distance divisor; dumbGuideDecayingMod is left unchanged.
    /// </summary>
    public void resetDumbGuideFactor()
    {
        dumbGuideTemp = dumbGuideInitialDist;
    }

    public void stopRocket(bool stopRocketBool)
    {
        stop = stopRocketBool;
    }


    // Start is called before the first frame update
    void Start()
    {
        rocketBody = GetComponent<Rigidbody>();
        gameController = GameObject.FindWithTag("GameManager").GetComponent<GameController>();
        cameraMovement = Camera.main.GetComponent<CameraMovement>();

        dumbGuideTemp = dumbGuideInitialDist;

        transformStartingY = transform.position.y;

        oldPosition = transform.position;
        oldVelocity = Vector3.zero;
        targetVelocity = Vector3.zero;
        //start with rocket stopped until spawn is complete
        stop = true;
        // Tells GameController a live rocket exists.
        gameController.rocketDestroyed = false;
        timer = 0;

        // The field starts at 0, so the first step divides the turn rate by 6. With the default
        // decay time of 1 it is removed after that step.
        dumbGuideDecayingMod += 5f;

    }

    /// <summary>
    /// Caches the target's collider and spawns a reticle on it only if none is active. It also
    /// clears the stop and blown-up flags, so FixedUpdate steers again.
    /// </summary>
    public void setNewTarget(GameObject targetObject)
    {
        targetGameObject = targetObject;
        targetCollider = targetGameObject.GetComponent<Collider>();
        if (!gameController.fXController.reticleActive)
        {
            gameController.fXController.spawnReticle(targetObject.transform);
        }

        stop = false;
        rocketReady = false;
        blownUp = false;
        gameController.rocketBlownUp = false;

    
        
    }

    /// <summary>
    /// Makes the body kinematic, removes the reticle and sets the GameController rocket flags. When
    /// explodeTarget is true it destroys the hit object and sets game true; otherwise it clears
    /// rocketAlreadySpawned. Either way the rocket is destroyed one second later.
    /// </summary>
    void explode(bool explodeTarget, GameObject explodedObject)
    {

        //stop the rocket and kill everything it touches

        stop = true;
        blownUp = true;
        gameController.rocketBlownUp = true;
        gameController.fXController.killReticle();
        rocketReady = false;
        rocketBody.isKinematic = true;
        gameController.rocketDestroyed = true;
        

        if (!logicLatch)
        {
            //killed successfully
            onKillSuccess = true;

            //explosions and camera shake

            gameController.fXController.explosionFX(transform, currentVelocity);

            cameraMovement.camShake(transform);

            //vibrate the screen of players close to the area of the explosion

            gameController.leftSceneVibration += Mathf.Clamp((40 - this.transform.position.z)/50, 0f, 1f);
            gameController.rightSceneVibration += Mathf.Clamp((40 + this.transform.position.z)/50,0f, 1f);


            logicLatch = true;
        }
        else
        {
            //killed unsuccessfully
            onKillSuccess = false;
        }


        //enabling game end trigger

        
        if (explodeTarget)
        {
            //if explodeTarget is true, explode the thing and mark it as the kill

            Destroy(explodedObject);

            // The victim's opposite team scores: team 1 gives 2, team 2 gives 1, anything else
            // gives 0. Objects without IndividualTeamManager leave teamToAwardScore unchanged.
            if (explodedObject.GetComponent<IndividualTeamManager>())
            {
                if (explodedObject.GetComponent<IndividualTeamManager>().team == 1)
                {
                    gameController.teamToAwardScore = 2;
                }

                else if (explodedObject.GetComponent<IndividualTeamManager>().team == 2)
                {
                    gameController.teamToAwardScore = 1;
                }

                else
                {
                    gameController.teamToAwardScore = 0;
                }
            }
            

            gameController.game = true;
        }
        else
        {
            gameController.rocketAlreadySpawned = false;
        }
        Destroy(gameObject, 1f);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Triggers in the first half second and after the explosion are ignored. timer is
        // advanced in FixedUpdate.
        if (timer > 0.5f & !blownUp)
        {
            gameController.updatePlayerList();

            //something to avoid premature deflection/self deflection and stuff

            //hit logic/ scoring

            //if collides with live player it explodes

            if (other.gameObject == targetGameObject)
            {
                if (other.gameObject.tag == "PlayerObject" && other.gameObject.GetComponent<IndividualTeamManager>())
                {
                    int teamTemp = other.gameObject.GetComponent<IndividualTeamManager>().team;

                    // Kill and assist are credited only to players on a team different from the
                    // victim's, so deflecting into oneself or a teammate earns nothing.
                    if (lastHit && lastHit.tag == "PlayerObject")
                    {
                        if (lastHit.GetComponent<IndividualTeamManager>().team != teamTemp)
                        {
                            lastHit.GetComponent<IndividualScoreCounter>().kill += 1;
                            lastHit.GetComponent<IndividualScoreCounter>().updateBountyLevel();
                        }
                    }
                    if (lastLastHit && lastLastHit.tag == "PlayerObject")
                    {
                        if (lastLastHit.GetComponent<IndividualTeamManager>().team != teamTemp)
                        {
                            lastLastHit.GetComponent<IndividualScoreCounter>().assist += 1;
                            lastLastHit.GetComponent<IndividualScoreCounter>().updateBountyLevel();
                        }
                    }
                }

                explode(true, other.gameObject);
                gameController.fXController.killReticle();

                // Clears the latch so the next explosion's effects fire again.
                logicLatch = false;
            }

            //if collides with a deflector, changes velocity and target assuming it has more than 1 player left

            else if (other.gameObject.tag == "Deflector")

            {
                //keep track of the last 2 hits for kill-assist logic
                lastLastHit = lastHit;
                // The deflector collider sits under the player object, whose components are read
                // from here on.
                lastHit = other.gameObject.transform.parent.gameObject;

                if (lastHit.GetComponent<IndividualTeamManager>().isDummy == false)
                {
                    int playerIndexTemp = lastHit.GetComponent<PlayerMovement>().playerIndex;

                    // Only gamepad players, index above 0, get vibration. Their manager is found
                    // by object name, e.g. "P2", and its dualVibration is raised by punt.
                    if (playerIndexTemp > 0)
                    {
                        ControllerVibrationManager vibScriptTemp = GameObject.Find("P" + playerIndexTemp).GetComponent<ControllerVibrationManager>();
                        vibScriptTemp.dualVibration = vibScriptTemp.dualVibration + vibScriptTemp.punt;
                    }
                }

                //otherwise if 1 player left ignores the deflection effect

                if (gameController.livePlayerCount > 1)
                {
                    gameController.fXController.deflectionFX(gameObject.transform, currentVelocity);

                    int oppositeTeam;

                    if (other.gameObject.transform.parent.gameObject.GetComponent<IndividualTeamManager>().team == 1)
                    {
                        oppositeTeam = 2;
                    }

                    else if (other.gameObject.transform.parent.gameObject.GetComponent<IndividualTeamManager>().team == 2)
                    {
                        oppositeTeam = 1;
                    }

                    else
                    {
                        oppositeTeam = 0;
                    }

                    // Passes the deflecting player and the opposing team number, 0 for a team-0
                    // deflector, to GameController to choose the next target.
                    setNewTarget(gameController.randomTargetTeamStreakBiased(other.gameObject.transform.parent.gameObject, oppositeTeam));
                

                    // Sends the rocket along the deflecting player's facing at its current speed.
                    transform.rotation = other.gameObject.transform.parent.rotation;
                    rocketBody.velocity = other.gameObject.transform.parent.forward * rocketBody.velocity.magnitude;
 
                    // Reset so the first targetVelocity after the switch is not a jump between old
                    // and new target positions.
                    oldTargetPos = targetGameObject.transform.position;
                    targetVelocityJointMultiplier = 1f;

                    // Adds tempDumb, 100 by default, so the next step barely turns and the
                    // velocity factor clamps to 1.
                    dumbGuideDecayingMod += tempDumb;

                    logicLatch = false;
                }
                
            }

            else
            {
                //neutral triggers for scores

                lastLastHit = lastHit;
                // Any other trigger object shifts the hit history, so it can push a player out of
                // the kill or assist slot.
                lastHit = other.gameObject;

            }

        }


    }



    private void OnTriggerExit(Collider other)
    {
        //don't have to do anything here rigth now
    }


    private void FixedUpdate()
    {

        // Inside FixedUpdate, Time.deltaTime is the fixed step.
        timer += Time.deltaTime;

        if (stop)
        {
            rocketReady = false;
        }

        if (!blownUp)

        {
            gameController.rocketBlownUp = false;

            // Refreshes the live player list and picks a random PlayerObject when the target has
            // been destroyed.
            if (!targetGameObject)
            {
                gameController.updatePlayerList();

                if (gameController.livePlayerCount > 0)
                {
                    setNewTarget(gameController.randomTarget("PlayerObject"));
                    oldTargetPos = targetGameObject.transform.position;
                }
            }

            //updates reticle position every frame

            if (gameController.fXController.reticleActive)
            {
                // The reticle gets the rocket position one step ahead.
                gameController.fXController.updateReticle(targetGameObject.transform, transform.position + currentVelocity * Time.deltaTime, 0.05f, .005f, maxIdleMultiplier, targetVelocityJointMultiplier);
            }

            rocketReady = true;

            //smooth out speed and turn acceleration

            rocketSpeed = rocketSpeed + speedAcceleration * Time.deltaTime;
            rocketTurnSpeed = rocketTurnSpeed + turnAcceleration * Time.deltaTime;

            //find direction to target

            lookTarget = new Vector3(targetGameObject.transform.position.x, transformStartingY, targetGameObject.transform.position.z) - gameObject.transform.position;
            turnAmount = Quaternion.LookRotation(lookTarget, Vector3.up);

            //distance-factored turn speed, to increase chances of success acqusisition for small targets

            dumbGuideTemp = Mathf.Clamp(dumbGuideTemp + dumbGuideFactor * Time.deltaTime, 0, dumbGuideMaxDist); 

            //this is a temp turnSpeed activator that makes the rocket less dumb. factors in distance, velocity and a dumb deacying modifier

            rocketTurnSpeedTemp = Mathf.Clamp01((lookTarget.magnitude - dumbGuideFloorDist - rocketSpeed / 80) / dumbGuideTemp) * targetVelocityJointMultiplier / (dumbGuideDecayingMod + 1) * rocketTurnSpeed;

            //turn towards target

            rocketBody.MoveRotation(Quaternion.RotateTowards(transform.rotation, turnAmount, (rocketTurnSpeedTemp)*rocketMobilityMultiplier));

            //update rocket velocity and speed

            rocketBody.velocity = transform.forward * rocketSpeed * rocketMobilityMultiplier;

            //calculated velocity and acceleration of the rocket

            currentVelocity = (transform.position - oldPosition)/Time.deltaTime;
            currentAcceleration = (currentVelocity - oldVelocity)/Time.deltaTime;

            //calculated velocity of the target

            targetVelocity = (targetGameObject.transform.position - oldTargetPos)/ Time.deltaTime;

            //multiplier to deal with highly-mobile targets for the rocket to get more dumb (unless a temporary dumb modifier is active)

            targetVelocityJointMultiplier = Mathf.Lerp(targetVelocityJointMultiplier, Mathf.Clamp((20 - targetVelocity.magnitude)*maxIdleMultiplier/20 * (1- dumbGuideDecayingMod/tempDumb), 1, maxIdleMultiplier), .005f);

            //decay the temp dumb modifier over time

            dumbGuideDecayingMod = Mathf.Lerp(Mathf.Clamp(dumbGuideDecayingMod, 0, tempDumb), 0, tempDumbDecayTime);

            //update for next update
            oldVelocity = currentVelocity;
            oldPosition = transform.position;
            oldTargetPos = targetGameObject.transform.position;

        }
    }

}
