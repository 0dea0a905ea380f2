/*
 * Spawns players for join slots at random free spawn points of their team and gives them random
 * two-part names. Start gathers nodes tagged OrangeSpawn and BlueSpawn and slots tagged
 * JoinControllers, loads the player prefab and spawn puff from Resources, and fills the name
 * lists. spawnPlayer sets the new player's controller index, team and name and returns it, and
 * PressToJoin keeps the returned object. respawnAll gives a new player to every playing slot whose
 * player object is gone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SpawnerScript : MonoBehaviour
{
    public GameObject playerPrefab;
    public GameObject spawnPuff;

    /// <summary>
    /// Filled in Start from tags, replacing anything assigned in the inspector.
    /// </summary>
    public List<GameObject> orangeNodes = new List<GameObject>();
    public List<GameObject> blueNodes = new List<GameObject>();
    public List<GameObject> joinControllers = new List<GameObject>();

    public GameObject spawnedPlayer;
    public GameController gameController;

    /// <summary>
    /// Each prefix ends with a space, so prefix and suffix are joined directly.
    /// </summary>
    List<string> firstName = new List<string>();
    List<string> lastName = new List<string>();

    /// <summary>
    /// Both only carry values from the node search to the Instantiate call.
    /// </summary>
    bool availability;
    int index;

    // Start is called before the first frame update
    void Start()
    {
        orangeNodes = GameObject.FindGameObjectsWithTag("OrangeSpawn").ToList();
        blueNodes = GameObject.FindGameObjectsWithTag("BlueSpawn").ToList();
        joinControllers = GameObject.FindGameObjectsWithTag("JoinControllers").ToList();


        playerPrefab = Resources.Load("Prefabs/Player") as GameObject;
        spawnPuff = Resources.Load("Effects/RocketPuff") as GameObject;
        gameController = GameObject.FindWithTag("GameManager").GetComponent<GameController>();
        
        //random name generator stuff

        firstName.Add("Can of ");
        firstName.Add("Lo-fi ");
        firstName.Add("Epic ");
        firstName.Add("Big Brain ");
        firstName.Add("/r/ ");
        firstName.Add("/u/ ");
        firstName.Add("Sir ");
        firstName.Add("The ");
        firstName.Add("Average ");
        firstName.Add("Extra tuition is for ");


        lastName.Add("African Swallow");
        lastName.Add("European Swallow");
        lastName.Add("Baguettes");
        lastName.Add("Lord");
        lastName.Add("Gamer");
        lastName.Add("Soup");
        lastName.Add("Memes");
        lastName.Add("Moments");
        lastName.Add("Main");
        lastName.Add("Bets");
        lastName.Add("Nvidia Bread");
        lastName.Add("Strats");
        lastName.Add("DARTS 2019");
    }

    /// <summary>
    /// Team 1 uses orange nodes and team 2 blue nodes. Any other team number, or a team with no
    /// free node, spawns nothing and returns null. Players spawn with identity rotation.
    /// </summary>
    public GameObject spawnPlayer(int controllerIndex, int teamNumber)
    {
        spawnedPlayer = null;

        //choose blue or orange spawn nodes


        //spawn

        if (teamNumber == 1 && orangeNodes.Any(node => node.GetComponent<SpawnColliderCheck>().available))
        {
            // Draws random nodes until one reports available through its SpawnColliderCheck, and
            // the same node may be drawn repeatedly. The int Random.Range excludes its maximum, so
            // index stays inside the list.
            do
            {
                index = Random.Range(0, orangeNodes.Count);
                availability = orangeNodes[index].GetComponent<SpawnColliderCheck>().available;
            }
            while (!availability);
      
            spawnedPlayer = Instantiate(playerPrefab, orangeNodes[index].transform.position, Quaternion.identity);
          
        }

        else if (teamNumber == 2 && blueNodes.Any(node => node.GetComponent<SpawnColliderCheck>().available))
        {
            do
            {
                index = Random.Range(0, blueNodes.Count);
                availability = blueNodes[index].GetComponent<SpawnColliderCheck>().available;
            }
            while (!availability);

            spawnedPlayer = Instantiate(playerPrefab, blueNodes[index].transform.position, Quaternion.identity);         
        }

        if (spawnedPlayer)
        {
            // The spawn puff is destroyed after 1.5 seconds.
            Destroy(Instantiate(spawnPuff, spawnedPlayer.transform.position, Quaternion.identity), 1.5f);
            spawnedPlayer.GetComponent<PlayerMovement>().playerIndex = controllerIndex;
            spawnedPlayer.GetComponent<IndividualTeamManager>().team = teamNumber;
            // 10 prefixes and 13 suffixes give 130 possible names, and two players can get the
            // same one.
            spawnedPlayer.GetComponent<IndividualTeamManager>().nameTag = firstName[Random.Range(0, firstName.Count)] + lastName[Random.Range(0, lastName.Count)];
            // Named by controller index, e.g. "Player [2]"; keyboard players get "Player [0]".
            spawnedPlayer.name = "Player [" + controllerIndex + "]";
        }


        return spawnedPlayer;

    }

    //respawn all controllers that have joined to their respective team

    public void respawnAll()
    {
        // Uses the slot list gathered in Start, so slots tagged after that are not included.
        foreach (GameObject gO in joinControllers)
        {
            
            PressToJoin script = gO.GetComponent<PressToJoin>();
            
           
            // Only playing slots without a live player are respawned. The toggles set playing and
            // a teamIndex of 1 or 2 together.
            if (!script.currentPlayerObject & script.playing)

            {
                script.currentPlayerObject = spawnPlayer(script.controllerIndex, script.teamIndex);
            }
           

        }
        
    }

}
