/*
 * Turns a non-dummy player's kills and assists into a bounty level. The level picks the name label
 * colour, and at the top level it attaches a streak effect that follows the player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IndividualScoreCounter : MonoBehaviour {

	public int kill;
	public int assist;
	public int bountyLevel;
	public List<Color> bountyColors = new List<Color>();

	public Text nameText;
	public Vector3 streakVFXOffset = new Vector3 (0f, 0f, 5f);
	GameObject streakVFX;
	public GameObject currentStreakVFX;

	public void updateBountyLevel(){
		if (!GetComponent<IndividualTeamManager>().isDummy){
			nameText = transform.Find ("NameCanvas/Name").gameObject.GetComponent<Text> ();
			// Three assists count as one kill: 2 kills and 4 assists give level 3, capped at the
			// last colour index.
			bountyLevel = Mathf.Clamp (kill + Mathf.FloorToInt (assist / 3f), 0, bountyColors.Count - 1);
			nameText.color = bountyColors [bountyLevel];
			// The currentStreakVFX check stops repeated calls from spawning a second effect.
			if (bountyLevel == bountyColors.Count - 1 && !currentStreakVFX)
			{
				currentStreakVFX = Instantiate (streakVFX, transform.position + streakVFXOffset, Quaternion.identity);
				currentStreakVFX.transform.SetParent (transform);
			}
		}
	}

	void Start () {
		streakVFX = Resources.Load ("Effects/Streak") as GameObject;
		// Appends six colours; if the inspector list starts empty, levels run from 0 to 5.
		bountyColors.Add(new Color(1f, 1f, 1f, 1f));
		bountyColors.Add(new Color(1f, 1f, 0.6f, 1f));
		bountyColors.Add(new Color(1f, 0.588f, 0.588f, 1f));
		bountyColors.Add(new Color(0.6f, 1f, 0.78f, 1f));
		bountyColors.Add(new Color(1f, 0.39f, 0.39f, 1f));
		bountyColors.Add(new Color(0.6f, 0.39f, 1f, 1f));
	}
	
	void Update () {
		// Left Empty
	}
}
