/*
 * Runs the central score readout in three phases set by GameController flags. While a rocket is
 * alive it shows a running score. After the rocket is gone, while game is still set, it banks that
 * score once to the scoring team and holds for 7.5 seconds. Otherwise it resets and checks whether
 * the match is won, then sets winStatus on the two CurrentTeamScore components. It also writes the
 * lobby status line until the lobby is ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentScore : MonoBehaviour
{
    public Text scoreText;
    public Text firstToText;
    public Text lobbyStatusText;
    public RocketController rocketController;
    public Rigidbody rocketBody;
    public GameController gameController;
    public CurrentTeamScore orangeScore;
    public CurrentTeamScore blueScore;
    public float scoreMultiplier = 0.5f;
    public int currentScoreValue = 0;
    public float timer = 0f;
    public float timer2 = 0f;
    public int goalScore;
    private bool cachedIn = false;
    private int scorePool;
    public string scoreString = "S C O R E";
    public string aceString = "A C E";
    public string gameString = "G A M E";
    
    public string firstToString = "First to ";
    public string suddenDeathModeString = "Last Team Standing";

    void Start()
    {
        scoreText = GameObject.FindGameObjectWithTag("CurrentScore").GetComponent<Text>();
        firstToText = GameObject.FindGameObjectWithTag("GameModeText").GetComponent<Text>();
        lobbyStatusText = GameObject.FindGameObjectWithTag("CurrentStatus").GetComponent<Text>();
        gameController = GetComponent<GameController>();
        orangeScore = GameObject.FindGameObjectWithTag("OrangeScore").GetComponent<CurrentTeamScore>();
        blueScore = GameObject.FindGameObjectWithTag("BlueScore").GetComponent<CurrentTeamScore>();
        goalScore = gameController.scoreToWin;
        if (gameController.suddenDeathMode)
        {
            firstToText.text = suddenDeathModeString;
        }
        else
        {
            firstToText.text = firstToString + goalScore.ToString();
        }
    }

    void FixedUpdate()
    {
        if (!gameController.matchOver)
        {
            //TIMER DISPLAY<->GAME LOOP SWITCH
            if (!gameController.rocketDestroyed & gameController.rocketAlreadySpawned)
            {
                // ready is held false while the rocket flies and is set true again only in the
                // reset phase.
                gameController.ready = false;
                timer = timer + Time.deltaTime;
                if (!rocketController || !rocketBody)
                {
                    // These are looked up again whenever either one is missing, because the reset
                    // phase clears both for the next rocket.
                    rocketController = GameObject.FindWithTag("Rocket").GetComponent<RocketController>();
                    rocketBody = GameObject.FindWithTag("Rocket").GetComponent<Rigidbody>();
                }

                if (rocketController)
                {
                    // The score grows with both speed and time alive. At 40 m/s after 5 seconds,
                    // with the 0.5 multiplier, it is 100.
                    currentScoreValue = Mathf.RoundToInt(rocketBody.velocity.magnitude * timer * scoreMultiplier);
                    // scorePool keeps the last value computed while the rocket was alive, and that
                    // value is what gets banked.
                    scorePool = currentScoreValue;
                    scoreText.text = currentScoreValue.ToString();
                }
            }
            else if (gameController.game)
            {
                // cachedIn makes the award happen once per round, although this branch runs every
                // fixed step for 7.5 seconds.
                if (!cachedIn)
                {
                    // teamToAwardScore 1 banks to orange and 2 banks to blue. Any other value
                    // banks nothing.
                    if (gameController.teamToAwardScore == 1)
                    {
                        orangeScore.trueScore += scorePool;
                        orangeScore.lastCache = scorePool;
                    }

                    if (gameController.teamToAwardScore == 2)
                    {
                        blueScore.trueScore += scorePool;
                        blueScore.lastCache = scorePool;
                    }

                    if (!gameController.checkAce())
                    {
                        scoreText.text = scoreString;
                    }
                    else
                    {
                        scoreText.text = aceString;
                    }
                    cachedIn = true;
                }

                timer2 += Time.deltaTime;
                if (timer2 >= 7.5)
                {
                    // Clearing game sends the next step into the reset branch below.
                    gameController.game = false;
                }
            }
            else
            {
                // Clears per-round state so the next rocket starts with a fresh score and fresh
                // lookups.
                timer = 0;
                timer2 = 0;
                rocketController = null;
                rocketBody = null;
                cachedIn = false;
                gameController.ready = true;

                //match decider
                if (gameController.suddenDeathMode & gameController.checkAce() & gameController.lobbyReadyStatus)
                {
                    scoreText.text = aceString;
                    if (gameController.orangeAced)
                    {
                        blueScore.winStatus = 1;
                        orangeScore.winStatus = 2;
                        gameController.matchOver = true;
                    }
                    else if (gameController.blueAced)
                    {
                        orangeScore.winStatus = 1;
                        blueScore.winStatus = 2;
                        gameController.matchOver = true;
                    }
                }
                else if (!gameController.suddenDeathMode & (orangeScore.liveDisplayScore >= goalScore || blueScore.liveDisplayScore >= goalScore) & gameController.lobbyReadyStatus)
                {
                    if (orangeScore.liveDisplayScore >= goalScore)
                    {
                        orangeScore.winStatus = 1;
                        blueScore.winStatus = 2;
                        gameController.matchOver = true;
                    }
                    else if (blueScore.liveDisplayScore >= goalScore)
                    {
                        blueScore.winStatus = 1;
                        orangeScore.winStatus = 2;
                        gameController.matchOver = true;
                    }
                }
                else
                {
                    // Between rounds, when nobody has won, the countdown is shown.
                    scoreText.text = gameController.countdownTimer.ToString();
                }
            }
        }
        else
        {
            scoreText.text = gameString;
        }
        if (!gameController.lobbyReadyStatus)
        {
            if (gameController.trueLobbyPlayerCount <= 1)
            {
                lobbyStatusText.text = "Waiting for more players...\r\n" + "\r\n" + "Press Back / Start button \r\nto join...";
            }
            else
            {
                lobbyStatusText.text = "Ready to Start" + "\r\n" + gameController.currentReadyNumber + " / " + gameController.targetReadyNumber;
            }
        }
        else
        {
            // The text is written only when it is not already empty.
            if (lobbyStatusText.text != "")
                lobbyStatusText.text = "";
        }
    }
}
