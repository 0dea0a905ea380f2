/*
 * Shows the rocket's speed while it flies, and tints the text from grey toward red as speed rises
 * above the first speed read this round. When the rocket has no target, it sets its own game flag.
 * After the rocket is gone it shows the last speed between markers for 6.5 seconds, then clears
 * and resets.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentSpeed : MonoBehaviour
{
    public Text speedText;
    public RocketController rocketController;
    public Rigidbody rocketBody;
    public GameController gameController;
    public float speedMultiplier = 2;
    public float currentSpeedValue = 0;
    public float timer = 0;
    public float timer2 = 0;
    public string unit = "m/s";
    public bool game = false;
    private float initialSpeedValue = 0;
    public int highSpeedLimit = 150;
    private Color defaultColor = new Color(0.39f, 0.39f, 0.39f);
    private Color highSpeedColor = new Color(1f, 0.2f, 0.2f);
    private string gameString = "";
    private string readyString = "";


    void Start()
    {
        speedText = GetComponent<Text>();
        gameController = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameController>();
    }

    void FixedUpdate()
    {
        
        if (!gameController.rocketDestroyed & gameController.rocketAlreadySpawned)
        {
            timer = timer + Time.deltaTime;
            if (!rocketController || !rocketBody)
            {
                rocketController = GameObject.FindWithTag("Rocket").GetComponent<RocketController>();
                rocketBody = GameObject.FindWithTag("Rocket").GetComponent<Rigidbody>();
            }

            if (!rocketController.targetGameObject)
            {
                game = true;
                speedText.text = gameString;
            }
            else
            {
                currentSpeedValue = rocketBody.velocity.magnitude;
                // The displayed value is the magnitude times speedMultiplier, rounded, so 20 units
                // per second shows as 40.
                currentSpeedValue = Mathf.Round(currentSpeedValue * speedMultiplier);
                // The first nonzero reading becomes the colour baseline. It is cleared again after
                // the round.
                if (initialSpeedValue == 0)
                {
                    initialSpeedValue = currentSpeedValue;
                }
                // With a baseline of 40 and the default limit of 150, a reading of 115 gives t =
                // 0.5, halfway from grey to red.
                float t = Mathf.Clamp01((currentSpeedValue - initialSpeedValue) / highSpeedLimit);
                speedText.color = defaultColor + t * (highSpeedColor - defaultColor) ;

                speedText.text = currentSpeedValue.ToString() + " " + unit;
            }
                
        }
        else
        {
            if (game)
            {
                timer2 = timer2 + Time.deltaTime;
                speedText.text = "> " + currentSpeedValue.ToString() + unit + " <";
                initialSpeedValue = 0;
                // After 6.5 seconds the next step takes the reset branch and blanks the text.
                if (timer2 >= 6.5)
                {
                    game = false;
                }
            }
            else
            {
                timer = 0;
                timer2 = 0;
                initialSpeedValue = 0;
                rocketController = null;
                rocketBody = null;
                speedText.text = readyString;
            }
        }
    }
}
