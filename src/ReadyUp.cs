/*
 * Marks the player ready once its own input presses a button: the Fire1 axis for keyboard index 0,
 * or joystick buttons 4 or 5 for a gamepad index. playerReady is never cleared here.
 */
using UnityEngine;

public class ReadyUp : MonoBehaviour
{

    public bool playerReady;
    int playerIndex;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // On the frame the PlayerMovement index changes, the index is only cached, so readiness is
        // checked from the next frame.
        if (playerIndex != gameObject.GetComponent<PlayerMovement>().playerIndex)
        {
            playerIndex = gameObject.GetComponent<PlayerMovement>().playerIndex;
            return;
        }

   
        if (!playerReady)
        {
            if (playerIndex == 0)
            {
                if (Input.GetAxis("Fire1") > 0)
                {
                    playerReady = true;
                }
            }

            else if (Input.GetKey("joystick " + playerIndex + " button 4") || Input.GetKey("joystick " + playerIndex + " button 5"))
            {
                playerReady = true;
            }
        }
    }
}
