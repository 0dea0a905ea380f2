using UnityEngine;
using InControl;

public class PlayerMovement : MonoBehaviour {			//thrust
	public float thrust = 200.0f;						// Defining the ship's thrust force.
	float speedDifference;
	public float maxSpeed = 200.0f;

	public float deadzone = 0.1f;
	public float dampen = 1.0f;

	public int playerIndex;

	public Rigidbody rb;
	Vector3 thrustVector = Vector3.zero;
    Vector3 joyVector;
    Vector3 oldVec = Vector3.zero;

	public Camera mainCamera;
	public Transform cameraHolder;
	float camRayLength = 300f;

	Vector3 floorHitOffset = new Vector3(0.0f, 0.0f, 0.0f);
	Vector3 playerToMouse;
	Ray pointRay;
	RaycastHit floorHit;
	int floorMask;

	public InputDevice input;
	public bool inputReady;
	
	public PressToJoin ptj;

	// Use this for initialization
	void Start () {			//Getting the Ship's Rigidbody and setting it into 'rb' as an easier variable to call
		rb = GetComponent<Rigidbody>();
		mainCamera = Camera.main;
		cameraHolder = mainCamera.transform.parent;

		// Getting the floorMask (i.e, the floor of the map) so the ship can follow the cursor.
		floorMask = LayerMask.GetMask("RayCastQuad");
	}

    void updateControllerInfo(){        // Automatically populates player controller and detects whether there's input from it or not.
        if(!ptj){
			ptj = GameObject.Find("P" + playerIndex).GetComponent<PressToJoin>();
			ptj.currentPlayerMovementScript = this;
		}else if(("P" + playerIndex) != ptj.transform.name){
            ptj = GameObject.Find("P" + playerIndex).GetComponent<PressToJoin>();
            ptj.currentPlayerMovementScript = this;
        }
		else if (input != ptj.input || inputReady != ptj.inputReady)
		{
            input = ptj.input;
            inputReady = ptj.inputReady;
		}
    }


		
	void FixedUpdate (){
		
        // Player thrust and movement section. Uses WASD keybindings if no input device is detected.
        // If input device is detected, applies controller thrust instead.
        if (inputReady) {
			thrustVector = new Vector3 (-input.LeftStickY.Value, 0f, input.LeftStickX.Value);
		} else {
			thrustVector = new Vector3 (-Input.GetAxis ("Vertical"), 0, Input.GetAxis ("Horizontal"));

        }

		speedDifference = maxSpeed - rb.velocity.magnitude;

		if(thrustVector.magnitude >= deadzone){
			rb.velocity = Vector3.Lerp(rb.velocity, thrustVector*thrust, Mathf.Abs(speedDifference) * dampen * Time.deltaTime);

		}else{
			rb.velocity = Vector3.Lerp(rb.velocity, Vector3.zero, dampen * Time.deltaTime);

		}
    }

    void Update(){
		updateControllerInfo();

		// ROTATIONS SECTION
		if (playerIndex > 0 && inputReady) {
            // Rotation section
            joyVector = new Vector3(-input.RightStickY.Value, 0f, input.RightStickX.Value);
            if (joyVector.magnitude > 0.2f){
                playerToMouse = joyVector;
                oldVec = playerToMouse;
            }else{
                playerToMouse = oldVec;
            }
            Quaternion newRotation = Quaternion.LookRotation(playerToMouse);
            rb.MoveRotation(newRotation);
		}
		else{
			thrustVector = new Vector3 (-Input.GetAxis ("Vertical"), 0, Input.GetAxis ("Horizontal"));

			pointRay = mainCamera.ScreenPointToRay (Input.mousePosition);

			if (Physics.Raycast (pointRay, out floorHit, camRayLength, floorMask)) {
				playerToMouse = floorHit.point - transform.position + floorHitOffset;
				playerToMouse.y = 0f;

				Quaternion newRotation = Quaternion.LookRotation (playerToMouse);
				rb.MoveRotation (newRotation);
			}
		}
    }
}
