/*
 * Gives a training dummy a hit chance that shrinks each time the rocket leaves its trigger, and
 * turns off its collider when a roll fails. The chance and the count are restored when the
 * GameController's game flag turns true for a new round.
 */
using UnityEngine;
using UnityEngine.UI;

public class DummyChanceScript : MonoBehaviour
{
	private float randMult;
	public float currentChance = 1;
	public int currentXCount = 0;

	private float displayPercent = 100;
	public GameController gameController;
	private float decayFactor = 0.98f;
	private float xMult = 0.045f;
	private string defaultString = "";
	private bool toggle = true;

	Vector3 defaultRotation = new Vector3(75, -90, 0);

	private Collider col;
	private GameObject displayCanvas;
	private Text displayText;

	void Start()
    {
		col = GetComponent<Collider>();

		displayCanvas = transform.Find("% Canvas").gameObject;
		displayText = displayCanvas.transform.Find("% Text").gameObject.GetComponent<Text>();
		displayCanvas.transform.rotation = Quaternion.Euler(defaultRotation);

		col.enabled = true;
		gameController = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameController>();
		displayText.text = defaultString;
		randMult = Random.Range(0.01f,0.02f);
    }

    void OnTriggerExit(Collider other)
    {
		if (other.gameObject.tag == "Rocket")
		{
			// A roll above the current chance knocks the dummy out. While the chance is 1 the roll
			// can never exceed it.
			if (Random.Range(0.0f, 1.0f) > currentChance)
			{
				col.enabled = false;
				displayText.text = "> X <";
			}
			else
			{
				// On the first pass the power term is 1, so the chance becomes 1 minus randMult,
				// for example 0.985 when randMult is 0.015. Later passes fall faster, and the
				// chance never goes below 12.5%.
				currentChance = Mathf.Clamp(-(Mathf.Pow(decayFactor,(-Mathf.Pow(currentXCount,2))*xMult))+ 2 - (randMult*(currentXCount + 1)), 0.125f, 1);
				displayPercent = Mathf.RoundToInt(currentChance * 100000) / 1000.0f;
				displayText.text = string.Format("{0:0.0}%", displayPercent);
				currentXCount += 1;
			}
		}
    }

	void FixedUpdate()
	{
		// toggle limits the reset to the first step after game becomes true.
		if (gameController.game && toggle)
		{
			displayText.text = defaultString;
			currentChance = 1;
			currentXCount = 0;
			col.enabled = true;
			toggle = false;
		}

		else if(!gameController.game) 
		{
			toggle = true;
		}
	}

}
