/*
 * Shows one team's score and counts the displayed value up toward trueScore a little each fixed
 * step. Once winStatus is 1, 2 or 3 it shows a result word instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentTeamScore : MonoBehaviour
{
    public int liveDisplayScore = 0;
    public int trueScore = 0;
    public int lastCache = 0;
    public CurrentScore mainScorePool;
    public Text scoreText;
    public int winStatus = 0;
    string winText = "VICTORY";
    string lossText = "DEFEAT";
    string drawText = "DRAW";
    string defaultText = "-";

    // Start is called before the first frame update
    void Start()
    {
        scoreText = GetComponent<Text>();
        mainScorePool = GameObject.FindGameObjectWithTag("GameManager").GetComponent<CurrentScore>();
    }

    void FixedUpdate()
    {
        // The step is lastCache / 1000 by integer division, kept between 1 and 1000. Banking 2500
        // counts up by 2 per step and banking 500 by 1, and the total never passes trueScore.
        liveDisplayScore = Mathf.Clamp(liveDisplayScore+Mathf.Clamp(Mathf.RoundToInt(lastCache/1000), 1, 1000), 0, trueScore);

        if (winStatus == 1)
        {
            scoreText.text = winText;
        }
        else if (winStatus == 2)
        {
            scoreText.text = lossText;
        }
        else if (winStatus == 3)
        {
            scoreText.text = drawText;
        }
        else
        {
            scoreText.text = liveDisplayScore.ToString();
        }
    }
}
