using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameController : MonoBehaviour
{
	//Setting rocket loader, FXController, and rocket GameObject
	public RocketController rocketController;
	public FXController fXController;
	public MusicController musicController;
	public GameObject rocketPrefab;
	public GameObject rocket;
	public GameObject spawnPuff;
	
	//Setting the variables that decide whether or not the rocket has been destroyed, or has been spawned already.
	public bool rocketDestroyed;
	public bool rocketAlreadySpawned;
	public bool rocketBlownUp;

	//Rocket spawn Timer
	public float rocketRespawnTimer = 3f;
	public bool suddenDeathMode = true;
	public bool orangeAced = true;
	public bool blueAced = true;
	public int scoreToWin = 100;

	//Bias setting of the RNG when spawning on players with a kill streak. (Default : 10f)

	[SerializeField]
	[Range(10, 70)]
	public int bountyBiasRNG = 10;

	// Setting the spawn location of the rocket
	public Transform launchPod;

	//the team for which to award scores
	public int teamToAwardScore;

	public bool ready = true;

	public bool lobbyReadyStatus;
	public int targetReadyNumber;
	public int currentReadyNumber;

	public bool game;
	public bool matchOver;

	//Loading the rocket's default target and setting up the list of players
	public GameObject target;
	public List<GameObject> playerList = new List<GameObject>();
	public List<GameObject> truePlayerList = new List<GameObject>();
	public List<GameObject> neutralTeam = new List<GameObject>();
	public List<GameObject> orangeTeam = new List<GameObject>();
	public List<GameObject> blueTeam = new List<GameObject>();

	// Finding out which player is live, and which aren't.
	// LivePlayerCount is the count of all player objects.
	// LobbyPlayerCount is the true count of only the live players.
	public int livePlayerCount;
	public int trueLobbyPlayerCount;

	//Setting up the RNG declaration for the random index when spawning the rocket.
	int randomIndex;

	float timer;
	bool respawnTimerHasReached;

	public int countdownTimer;
	public float leftSceneVibration;
	public float rightSceneVibration;

	public bool manualSpawnEnabled = true;
	public bool respawnEnabled = true;

	public float vibrationSmootheningFactor = 0.0075f;

	void Start()
	{
		rocketPrefab = Resources.Load("Prefabs/Rocket") as GameObject;
		spawnPuff = Resources.Load("Effects/RocketPuff") as GameObject;
		fXController = GetComponent<FXController>();
		musicController = GetComponent<MusicController>();
		launchPod = GameObject.Find("LaunchPoint").transform;
		updatePlayerList();
		target = randomTarget("PlayerObject");
		bountyBiasRNG = Mathf.Clamp(bountyBiasRNG, 10, 70);
	}

	public void spawnRocket()
	{
		rocket = Instantiate(rocketPrefab, launchPod.position, launchPod.rotation);
		rocketController = rocket.GetComponent<RocketController>();
		Instantiate(spawnPuff, launchPod.position, launchPod.rotation);
	}

	// Update players in the scene into playerList and check for true player count.

	public void updatePlayerList()
	{
		playerList = GameObject.FindGameObjectsWithTag("PlayerObject").ToList();
		livePlayerCount = playerList.Count;
		truePlayerList.Clear();
		neutralTeam.Clear();
		orangeTeam.Clear();
		blueTeam.Clear();

		foreach (GameObject player in playerList)
		{
			if (player.GetComponent<IndividualTeamManager>())
			{
				IndividualTeamManager ind = player.GetComponent<IndividualTeamManager>();
				if (ind.team == 1)
				{
					orangeTeam.Add(player);
				}
				else if (ind.team == 2)
				{
					blueTeam.Add(player);
				}
				else
				{
					neutralTeam.Add(player);
				}

				if (!ind.isDummy)
				{
					truePlayerList.Add(player);
				}
			}
			else
			{
				neutralTeam.Add(player);
			}
		}		
		trueLobbyPlayerCount = truePlayerList.Count;
	}

	//Randomly selects which target from the playerList to spawn the rocket on.
	public GameObject randomTarget(string targetTag)
	{
		List<GameObject> targetList = GameObject.FindGameObjectsWithTag(targetTag).ToList();
		randomIndex = Random.Range(0, targetList.Count);

		if (targetList.Count != 0)
		{
			target = targetList[randomIndex];
			return target;
		}
		else
		{
			return null;
		}
	}

	public GameObject randomTargetExcept(string targetTag, GameObject exceptTarget)
	{
		List<GameObject> targetList = GameObject.FindGameObjectsWithTag(targetTag).ToList();
		Random.InitState(Random.Range(-1000, 1000));

		do{
			randomIndex = Random.Range(0, targetList.Count);
			Random.InitState(Random.Range(-1000, 1000));
			if (targetList.Count == 0){
				return null;
			}else if(targetList.Count == 1){
				return targetList[0];
			}

		}while(targetList[randomIndex] == exceptTarget);

		target = targetList[randomIndex];
		return target;
	}


	// Streak biased target selection based on team.
	// Set team to 0, 1, or 2
	public GameObject randomTargetTeamStreakBiased(GameObject exceptionTarget, int targetTeam)
	{
		Random.InitState(Random.Range(-1000, 1000));
		updatePlayerList();

		int findTeamCount = 0;

		if (targetTeam == 0)
		{
			findTeamCount = neutralTeam.Count;
		}
		else if (targetTeam == 1)
		{
			findTeamCount = orangeTeam.Count;
		}
		else if (targetTeam == 2)
		{
			findTeamCount = blueTeam.Count;
		}

		if (playerList.Count == 0)
		{
			return null;
		}
		else if (playerList.Count == 1)
		{
			return playerList[0];
		}

		if (findTeamCount > 0)
		{
			List<GameObject> teamList = new List<GameObject>();
			if (targetTeam == 0)
			{
				teamList = neutralTeam;
			}
			else if (targetTeam == 1)
			{
				teamList = orangeTeam;
			}
			else if (targetTeam == 2)
			{
				teamList = blueTeam;
			}

			List<float> randomizeWeightFloat = new List<float>();
			int highestWeightPlayerIndex = 0;
			float highestWeight = 0f;

			for (int i = 0; i < teamList.Count; i++){
				if (teamList[i].tag == "PlayerObject")
				{
					randomizeWeightFloat.Add(Random.Range(0,100) + i*0.1f + teamList[i].GetComponent<IndividualScoreCounter>().bountyLevel * bountyBiasRNG);
				}
				else
				{
					randomizeWeightFloat.Add(Random.Range(0,100) + i*0.1f);
				}

				if (randomizeWeightFloat[i] >= highestWeight)
				{
					highestWeight = randomizeWeightFloat[i];
					highestWeightPlayerIndex = i;
				}
			}

			target = teamList[highestWeightPlayerIndex];
			return target;
		}
		else
		{
			return randomTargetExcept("PlayerObject", exceptionTarget);
		}   // Otherwise, randomTargetExcept
	}

	public void updateAce()
	{
		orangeAced = true;
		blueAced = true;
		foreach (GameObject player in playerList)
		{
			IndividualTeamManager ind = player.GetComponent<IndividualTeamManager>();
			if (ind && ind.team == 1)
			{
				orangeAced = false;
			}

			if (ind && ind.team == 2)
			{
				blueAced = false;
			}
		}
	}

	public bool checkAce()
	{
		updatePlayerList();
		updateAce();
		if (blueAced || orangeAced)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	// Checks to see if all players are ready or not. Threshold is dictated by targetReadyNumber

	public void checkReadyStatus()
	{
		targetReadyNumber = Mathf.Clamp(Mathf.CeilToInt(trueLobbyPlayerCount * 2f / 3f), 2, trueLobbyPlayerCount);
		int count = 0;
		foreach (GameObject player in truePlayerList)
		{
			if (player.GetComponent<ReadyUp>().playerReady)
			{
				count += 1;
			}
		}
		currentReadyNumber = count;
		if (currentReadyNumber >= targetReadyNumber)
		{
			lobbyReadyStatus = true;
		}
	}

	void LateUpdate(){
		if ((leftSceneVibration + rightSceneVibration) > 0.005f)
		{
			leftSceneVibration = Mathf.Clamp01(Mathf.Lerp(leftSceneVibration, 0.0f, vibrationSmootheningFactor));
			rightSceneVibration = Mathf.Clamp01(Mathf.Lerp(rightSceneVibration, 0.0f, vibrationSmootheningFactor));
		}
		else
		{
			leftSceneVibration = 0.0f;
			rightSceneVibration = 0.0f;
		}	
	}

	void FixedUpdate()
	{
		if (lobbyReadyStatus)
		{
			if (manualSpawnEnabled)
			{
				manualSpawnEnabled = false;
			}

			if (!rocketAlreadySpawned)
			{
				if (suddenDeathMode && ready && !matchOver)
				{
					// Sudden death mode. Spawns after the Respawn Timer and the booleans are established that the rocket spawned.
					timer += Time.deltaTime;
					countdownTimer = Mathf.CeilToInt(rocketRespawnTimer - timer);
					if (timer >= rocketRespawnTimer)
					{
						timer = 0f;
						spawnRocket();
						rocketAlreadySpawned = true;
						if (!musicController.initiate)
						{
							musicController.initiate = true;
						}
					}
				}
				else if (!suddenDeathMode && ready && !matchOver)
				{
					timer += Time.deltaTime;
					countdownTimer = Mathf.CeilToInt(rocketRespawnTimer - timer);

					if (timer >= rocketRespawnTimer)
					{
						timer = 0f;
						respawnTimerHasReached = false;
						spawnRocket();
						rocketAlreadySpawned = true;
						if (!musicController.initiate)
						{
							musicController.initiate = true;
						}
					}

					if (timer >= Mathf.Clamp(2.5f, 0f, rocketRespawnTimer - 2.0f) && !respawnTimerHasReached)
					{
						if (!suddenDeathMode)
						{
							// Get the spawner manager and respawn all players.
							GameObject.FindGameObjectWithTag("SpawnManager").GetComponent<SpawnerScript>().respawnAll();
						}
						respawnTimerHasReached = true;
					}
				}
			}
			else if(game)
			{
				//Rocket has been spawned... Therefore we can randomize it's target again.
				target = randomTarget("PlayerObject");
				rocketAlreadySpawned = false;
			}
		}
		else
		{	
			updatePlayerList();
			checkReadyStatus();
			if (Input.GetKeyDown("`") && !matchOver)
			{
				if (suddenDeathMode)
				{
					suddenDeathMode = false;
					GetComponent<CurrentScore>().firstToText.text = 
					GetComponent<CurrentScore>().firstToString + GetComponent<CurrentScore>().goalScore.ToString();
				}
				else
				{
					suddenDeathMode = true;
					GetComponent<CurrentScore>().firstToText.text = GetComponent<CurrentScore>().suddenDeathModeString;
				}
			}
		}
	}
}
