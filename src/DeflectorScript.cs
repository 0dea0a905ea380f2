/*
 * Runs a player's deflector as a fire-and-reload cycle. A press opens the collider for
 * fireDuration seconds; then it is disabled, and reloadDuration seconds must pass before it can
 * fire again. Materials loaded from Resources show on the indicator whether it is loaded, active
 * or reloading. Input comes from the PressToJoin object named P plus the player index, and this
 * script registers itself there.
 */
using UnityEngine;
using InControl;

public class DeflectorScript : MonoBehaviour
{
	public Collider deflectorCollider;
	public float fireDuration = 0.2f;
	public float reloadDuration = 1;
	private bool chambered = true;
	public GameController gameController;
	public ReadyUp readyScript;
	public Material loaded;
	public Material unloaded;
	public Material active;
	private float reloadTimer;
	private float activeTimer;
	bool fire;
	private int playerIndex;

	public MeshRenderer indicator;

	public PressToJoin ptj;

	public InputDevice input;

	public bool inputReady;

	void Start()
	{
		deflectorCollider = GetComponent<Collider>();
		gameController = GameObject.FindWithTag("GameManager").GetComponent<GameController>();
		indicator = transform.parent.Find("ArcVisual").GetComponent<MeshRenderer>();
		unloaded = Resources.Load("Materials/Unloaded") as Material;
		loaded = Resources.Load("Materials/Loaded") as Material;
		active = Resources.Load("Materials/Active") as Material;
		indicator.material = unloaded;
		readyScript = transform.parent.GetComponent<ReadyUp>();
		playerIndex = transform.parent.GetComponent<PlayerMovement>().playerIndex;
	}

	void updateControllerInfo()
	{
		if (!ptj)
		{
			ptj = GameObject.Find("P" + playerIndex).GetComponent<PressToJoin>();
			ptj.currentDeflectorScript = this;
		}
		else if ("P" + playerIndex != ptj.transform.name)
		{
			ptj = GameObject.Find("P" + playerIndex).GetComponent<PressToJoin>();
			ptj.currentDeflectorScript = this;
		}
		else if (input != ptj.input || inputReady != ptj.inputReady)
		{
			input = ptj.input;
			inputReady = ptj.inputReady;
		}
	}

	void Update()
	{
		updateControllerInfo();
		// The deflector works in a ready lobby or once this player has readied up. Otherwise it
		// only shows the unloaded material.
		if (gameController.lobbyReadyStatus || readyScript.playerReady)
		{
			if (chambered)
			{
				// Player index 0 fires from the Fire1 axis instead of an InControl device.
				if (playerIndex == 0)
				{
					if (Input.GetAxis("Fire1") > 0)
					{
						fire = true;
					}
				}
				else if (inputReady)
				{
					if(input.LeftBumper.WasPressed || input.RightBumper.WasPressed)
					{
						fire = true;
						// Each bumper shot adds punt to the shared rumble of this player's
						// vibration manager.
						ptj.currentVibrationManager.dualVibration += ptj.currentVibrationManager.punt;
					}
				}
				
				if (fire)
				{
					if (!deflectorCollider.enabled)
					{
						deflectorCollider.enabled = true;
						indicator.material = active;
					}


					// fire stays set across frames, so the collider stays open until the active
					// time is used up.
					activeTimer = activeTimer + Time.deltaTime;
					if (activeTimer >= fireDuration)
					{
						deflectorCollider.enabled = false;
						chambered = false;
						fire = false;
						activeTimer = 0;
						reloadTimer = 0;
					}

				}
				else if (indicator.sharedMaterial != loaded)
				{
					indicator.material = loaded;
				}

			}
			else
			{
				if (indicator.sharedMaterial != unloaded)
				{
					indicator.material = unloaded;
				}
				// Reload time counts only while the lobby is ready or the player is ready, because
				// this branch runs only then.
				reloadTimer = reloadTimer + Time.deltaTime;
				if (reloadTimer >= reloadDuration)
				{
					chambered = true;
					reloadTimer = 0;
					activeTimer = 0;
				}
			}
		}
		else 
		{
			if (indicator.sharedMaterial != unloaded)
			{
				indicator.material = unloaded;
			}
		}
	}

}
