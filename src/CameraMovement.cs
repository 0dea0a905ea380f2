/*
 * Moves a camera toward the followed player, or toward the world origin when no player is known,
 * and turns it by setting the parent Rigidbody's angular velocity. In local multiplayer mode it
 * takes a player from the GameController's list once one has joined. camShake is called from
 * outside and passes ShakeableTransform a stress that falls off with distance.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{

	public float stiffness = 5f;
	public float turnSpeed = 1f;
	public float responsiveness = 1f;
	public float maxCamDist = 2f;
	public float maxShakeRange = 50f;
	public Vector3 posOffset;
	public Vector3 rotOffset;

	[SerializeField] private float maximumStress = 0.6f;

	private Vector3 cameraOrigin;
	private Vector3 panTargetPos;
	private Rigidbody rb;
	private Vector3 lookTarget;
	private Vector3 turnAmount;

	public GameController gameController;
	public GameObject player;
	public ShakeableTransform shakeableTransform;

	public bool localMultiplayerCamera;

	private float camToRocketDistanceShakeFactor;

	void Start()
	{
		rb = transform.parent.GetComponent<Rigidbody>();
		shakeableTransform = GetComponent<ShakeableTransform>();
		gameController = GameObject.FindWithTag("GameManager").GetComponent<GameController>();
		cameraOrigin = transform.position;
	}

	public void camShake(Transform origin)
	{
		// Stress is 1 minus the distance over maxShakeRange. At 25 units with the default 50 the
		// stress is 0.5, and at 50 units or more it is 0.
		camToRocketDistanceShakeFactor = Mathf.Clamp01(Vector3.Distance(origin.position, transform.position) / maxShakeRange);

		shakeableTransform.InduceStress(1 - camToRocketDistanceShakeFactor);
	}

	void FixedUpdate()
	{
		if (player)
		{
			// The offset from the start position is divided by stiffness and capped at maxCamDist.
			// With stiffness 5, a player 10 units out moves the target 2 units, and anything
			// farther still gives 2.
			panTargetPos = Vector3.ClampMagnitude((player.transform.position - cameraOrigin + posOffset) / stiffness, maxCamDist);
		}
		else if (localMultiplayerCamera & gameController.trueLobbyPlayerCount > 0)
		{
			player = gameController.truePlayerList[Random.Range(0, gameController.trueLobbyPlayerCount)];
			panTargetPos = Vector3.ClampMagnitude((player.transform.position - cameraOrigin + posOffset) / stiffness, maxCamDist);
		}
		else
		{
			panTargetPos = Vector3.ClampMagnitude((Vector3.zero - cameraOrigin) / stiffness, maxCamDist);
		}


		// Height stays at the starting y. With responsiveness 1 the Slerp reaches the target in
		// one step.
		transform.position = Vector3.Slerp(transform.position, new Vector3(panTargetPos.x, cameraOrigin.y, panTargetPos.z) + posOffset, responsiveness);
		lookTarget = panTargetPos + rotOffset;
		// The cross product of the look direction and the forward axis gives the turn axis, and
		// its length grows with the angle between them. It is negated so the spin turns forward
		// toward the target.
		turnAmount = Vector3.Cross(lookTarget.normalized, transform.forward);
		rb.angularVelocity = -turnAmount * turnSpeed;
	}
}
