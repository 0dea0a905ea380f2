/*
 * Sets a label once at start to the match goal. In sudden death mode it shows the
 * last-team-standing text, otherwise the goal score.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstToText : MonoBehaviour
{
    public Text goal;
    public CurrentScore mainScoreBoard;
    public GameController gameController;

    private string firstTo = "First to ";
    private string suddenDeathMode = "Last Team Standing";
    // Start is called before the first frame update
    void Start()
    {
        goal = GetComponent<Text>();
        // CurrentScore copies goalScore from the GameController in its own Start, so that
        // component must have started before this one for the number to be set.
        mainScoreBoard = transform.parent.parent.Find("CurrentScoreParent/CurrentScore").GetComponent<CurrentScore>();
        gameController = GameObject.FindWithTag("GameManager").GetComponent<GameController>();

        if (gameController.suddenDeathMode)
        {
            goal.text = suddenDeathMode;
        }
        else
        {
            goal.text = firstTo + mainScoreBoard.goalScore.ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
