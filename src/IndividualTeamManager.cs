/*
 * Loads the three team-band materials and writes nameTag into non-dummy players' name labels. Each
 * frame it applies the material for team 0, 1 or 2; any other value leaves the band as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class IndividualTeamManager : MonoBehaviour {

	public MeshRenderer teamBandRenderer;
	[SerializeField]
	[Range(0, 2)]
	public int team;
	public Material neutral;
	public Material orange;
	public Material blue;
	public bool isDummy;
	public string nameTag = "";

	void Start () {
		neutral = Resources.Load("Materials/TeamBandNeutral") as Material;
		orange = Resources.Load("Materials/TeamBandOrange") as Material;
		blue = Resources.Load("Materials/TeamBandBlue") as Material;
		teamBandRenderer = transform.Find("TeamBand").GetComponent<MeshRenderer>();
		if (!isDummy){
			transform.Find ("NameCanvas/Name").gameObject.GetComponent<Text> ().text = nameTag;
		}
	}
	
	void Update () {
		if (team == 0){
			teamBandRenderer.material = neutral;
		}
		else if (team == 1){
			teamBandRenderer.material = orange;
		}
		else if (team == 2){
			teamBandRenderer.material = blue;
		}
	}
}
