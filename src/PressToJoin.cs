/*
 * Lets one join slot, bound to a gamepad by controllerIndex or to the keyboard when the index is
 * 0, put a player into the orange or blue team and take them out again. Each frame Update first
 * syncs the slot's InControl device. Then, only while GameController allows manual spawning, it
 * reads D-pad left/right or the comma and period keys. Choosing a team spawns a player through
 * SpawnerScript. Choosing the same team again removes the player and sets teamIndex back to 0.
 * After any toggle, input is ignored for spamProtectionTimer seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class PressToJoin : MonoBehaviour
{

    /// <summary>
    /// 0 means keyboard; 1 and up select InControl device controllerIndex - 1.
    /// </summary>
    [SerializeField, Range(0, 8)]
    public int controllerIndex;
    /// <summary>
    /// 0 is not playing, 1 is orange and 2 is blue. SpawnerScript.respawnAll reads this together
    /// with playing.
    /// </summary>
    [SerializeField, Range(0, 2)] 
    public int teamIndex;

    public bool playing;

    public GameObject currentPlayerObject;
    public PlayerMovement currentPlayerMovementScript;
    public DeflectorScript currentDeflectorScript;
    public ControllerVibrationManager currentVibrationManager;
    public SpawnerScript spawnerScript;
    public GameController gameController;

    bool spamProtection = false;
    float spamProtectionTimer = 0.25f;
    float timer;

    public InputDevice input;


    public bool inputReady;




    void Start()
    {
        // Both lookups need objects tagged SpawnManager and GameManager in the scene when this
        // starts.
        spawnerScript = GameObject.FindWithTag("SpawnManager").GetComponent<SpawnerScript>();
        gameController = GameObject.FindWithTag("GameManager").GetComponent<GameController>();

    }

    /// <summary>
    /// Always destroys the current player first, so switching from blue to orange respawns at an
    /// orange node. A second orange press leaves the slot empty with teamIndex 0.
    /// </summary>
    void toggleToOrange()
    {
        if (currentPlayerObject)
        {
            Destroy(currentPlayerObject);
        }

        if (teamIndex != 1)
        {
            currentPlayerObject = spawnerScript.spawnPlayer(controllerIndex, 1);
            teamIndex = 1;
            playing = true;
        }
        else
        {
            teamIndex = 0;
            playing = false;
        }

        spamProtection = true;
    }

    void toggleToBlue()
    {
        if (currentPlayerObject)
        {
            Destroy(currentPlayerObject);
        }

        if (teamIndex != 2)
        {
            currentPlayerObject = spawnerScript.spawnPlayer(controllerIndex, 2);
            teamIndex = 2;
            playing = true;
        }
        else
        {
            teamIndex = 0;
            playing = false;
        }

        spamProtection = true;
    }

    /// <summary>
    /// inputReady becomes true only on the second frame that sees the same device, so a press on
    /// the frame a device is first bound is not acted on.
    /// </summary>
    void devicePlayerCheck()
    {
        if (controllerIndex > 0 & controllerIndex <= InputManager.Devices.Count)
        {
            if (input != InputManager.Devices[controllerIndex - 1])
            {
                input = InputManager.Devices[controllerIndex - 1];
                inputReady = false;
            }
            else
            {
                if (!inputReady)
                {
                    inputReady = true;
                }
            }
        }
        else
        {
            inputReady = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        devicePlayerCheck();

        if (gameController.manualSpawnEnabled)
        {
            if (!spamProtection)
            {
                if (controllerIndex > 0 & inputReady)
                {
                    if (input.DPadLeft.WasPressed)
                    {
                        toggleToOrange();
                        return;
                    }

                    if (input.DPadRight.WasPressed)
                    {
                        toggleToBlue();
                        return;
                    }

                }

                else if (controllerIndex == 0)
                {
                    if (Input.GetKeyDown(","))
                    {
                        toggleToOrange();
                        return;
                    }

                    if (Input.GetKeyDown("."))
                    {
                        toggleToBlue();
                        return;
                    }
                }
                else
                {
                    // Reached when a gamepad slot has no ready device. That includes an index
                    // above the device count and the frame its device changes, and any spawned
                    // player is destroyed and the slot leaves its team.
                    if (currentPlayerObject)
                    {
                        Destroy(currentPlayerObject);
                        teamIndex = 0;
                        playing = false;
                    }
                }
            }
            else
            {
                // With spamProtectionTimer 0.25 at 60 fps, about 15 frames pass before toggles are
                // read again.
                timer += Time.deltaTime;

                if (timer >= spamProtectionTimer)
                {
                    spamProtection = false;
                    timer = 0;
                }
            }
        }
    }
}
