/*
 * Drives each joined controller's two rumble motors from several sources: decaying hit pulses,
 * scene-wide values on the GameController, and a rumble that rises as the rocket nears this player
 * along z. It finds the PressToJoin on the same object and registers itself there, so the
 * deflector can add to dualVibration. Every frame the sum of all sources goes to the InControl
 * device, and vibration stops once that sum is almost zero.
 */
using UnityEngine;
using InControl;

public class ControllerVibrationManager : MonoBehaviour
{

	public GameController gameController;

	[Range(1f, 10f)] [SerializeField] private float a = 100;
	private float b = 75;
	private float d = 5f;
	private float m = 1f;
	[Range(0f, 1f)] [SerializeField] private float v = 0.8f;
	private float vibrationSmoothFactor = 0.03f;

	public float punt = 0.4f;

	void updateControllerInfo()
	{
		if (!ptj)
		{
			ptj = gameObject.GetComponent<PressToJoin>();
			playerIndex = ptj.controllerIndex;
			ptj.currentVibrationManager = this;
		}
		else if (input != ptj.input || inputReady != ptj.inputReady)
		{
			input = ptj.input;
			inputReady = ptj.inputReady;
		}
	}

	void Start()
	{
		if (GameObject.FindGameObjectsWithTag("GameManager").Length == 1)
		{
			gameController = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameController>();
		}
	}

    void Update()
    {
		updateControllerInfo();
		if (inputReady)
		{
			updateRocketPositionRumble();
			if (gameController)
			{
				// Below this threshold the values are zeroed and the motors stopped, rather than
				// being sent tiny amounts every frame.
				if (dualVibration + leftVibration + rightVibration + gameController.leftSceneVibration + gameController.rightSceneVibration + rocketRumbleLeft + rocketRumbleRight > 0.005f)
				{
					lerpVibrationValues();
					vibeOutputLeft = leftVibration + dualVibration + gameController.leftSceneVibration + rocketRumbleLeft;
					vibeOutputRight = rightVibration + dualVibration + gameController.rightSceneVibration + rocketRumbleRight;
					input.Vibrate(vibeOutputLeft, vibeOutputRight);
				}
				else
				{
					resetVibrationValuesAndStop(input);
				}
			}
			else
			{
				if (dualVibration + leftVibration + rightVibration + rocketRumbleLeft + rocketRumbleRight > 0.001f)
				{
					lerpVibrationValues();
					vibeOutputLeft = leftVibration + dualVibration + rocketRumbleLeft;
					vibeOutputRight = rightVibration + dualVibration + rocketRumbleRight;
					input.Vibrate(vibeOutputLeft, vibeOutputRight);
				}
				else
				{
					resetVibrationValuesAndStop(input);
				}
			}
		}
	}

	void resetVibrationValuesAndStop(InputDevice input)
	{
		dualVibration = 0f;
		leftVibration = 0f;
		rightVibration = 0f;

		vibeOutputLeft = 0f;
		vibeOutputRight = 0f;

		input.StopVibration();
	}

	void lerpVibrationValues()
	{
		// Each frame moves 3% of the way toward zero. A 0.4 punt drops to about 0.16 after 30
		// frames.
		dualVibration = Mathf.Lerp(Mathf.Clamp01(dualVibration), 0f, vibrationSmoothFactor);
		leftVibration = Mathf.Lerp(Mathf.Clamp01(leftVibration), 0f, vibrationSmoothFactor);
		rightVibration = Mathf.Lerp(Mathf.Clamp01(rightVibration), 0f, vibrationSmoothFactor);
	}


	void updateRocketPositionRumble()
	{
		if (gameController && gameController.rocketController & ptj.currentPlayerObject)
		{
			Vector3 rp = gameController.rocketController.transform.position - ptj.currentPlayerObject.transform.position;
			// distL and distR mirror the rocket's z offset. A rocket on one side feeds one motor
			// from the long forward curve and the other motor from the short curve behind.
			distL = -rp.z;
			distR = rp.z;

			float rr = rp.magnitude;
			if (distL >= 0 & b >= distL)
			{
				// With the default fields, a distance of 0 gives 1 and a distance of b (75) gives
				// exactly 0, since 100/175 minus 7500/13125 is 0. The result is then scaled by b
				// minus the full distance rr, over b, and by v, so a rocket right on the player
				// rumbles at 0.8. Outside both ranges the previous value is kept.
				rocketRumbleLeft = Mathf.Clamp01(((a / (distL + a)) - ((a * distL) / ((b * b + a * b)))) * ((b - rr * m) / b) * v);
			}
			else if (distL < 0 & -d < distL)
			{
				// Behind the player the curve reaches zero at d. At -5 it gives 100/105 minus
				// 500/525, which is 0.
				rocketRumbleLeft = Mathf.Clamp01(((a / (-distL + a)) + ((a * distL) / ((d * d + a * d)))) * ((b - rr * m) / b) * v);
			}

			if (distR >= 0 & b >= distR)
			{
				rocketRumbleRight = Mathf.Clamp01(((a / (distR + a)) - ((a * distR) / ((b * b + a * b)))) * ((b - rr * m) / b) * v);
			}
			else if (distR < 0 & -d < distR)
			{
				rocketRumbleRight = Mathf.Clamp01(((a / (-distR + a)) + ((a * distR) / ((d * d + a * d)))) * ((b - rr * m) / b) * v);
			}
		}
		else
		{
			// With no rocket or no player object, the rocket rumble fades toward zero instead of
			// stopping at once.
			rocketRumbleLeft = Mathf.Lerp(rocketRumbleLeft, 0f, vibrationSmoothFactor);
			rocketRumbleRight = Mathf.Lerp(rocketRumbleRight, 0f, vibrationSmoothFactor);
		}
	}

	public InputDevice input;
	public int playerIndex;
	public float dualVibration;
	public float leftVibration;
	public float rightVibration;
	public float rocketRumbleLeft;
	public float rocketRumbleRight;
	public float distL;
	public float distR;

	public bool inputReady;

	public PressToJoin ptj;

	public float vibeOutputLeft;
	public float vibeOutputRight;
}
