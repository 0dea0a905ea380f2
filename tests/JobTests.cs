/*
 * Runs each test as a scripted session. Play.Start or Play.Match seeds Unity's random generator
 * and starts the game, Play.Lines and Play.Until feed frames of keyboard, mouse and pad input, and
 * the asserts then read scene objects by name or tag. Every check depends on the fixed seed and on
 * exact frame counts, so changing either can move rocket targets, timings and which player stands
 * where. At and Band are lookups the tests share, and Deflect sets up the rocket hit that two
 * tests build on.
 */
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test for each job of the game, played through the start.
public class JobTests
{
	/// <summary>
	/// True when any object with the given spawn tag lies within 0.01 units of the object; the
	/// tests use it to tell which team's spawn node a player was placed on.
	/// </summary>
	static bool At(GameObject o, string nodeTag) => GameObject.FindGameObjectsWithTag(nodeTag).Any(n => Vector3.Distance(n.transform.position, o.transform.position) < 0.01f);
	/// <summary>
	/// Reads the material of the TeamBand child mesh, which the tests compare by reference with a
	/// loaded resource.
	/// </summary>
	static Material Band(GameObject o) => o.transform.Find("TeamBand").GetComponent<MeshRenderer>().material;

	// Seed 8 aims the first rocket at the keyboard player, who faces it and fires.
	internal static RocketController Deflect()
	{
		Play.Match(8);
		Play.Lines("1 mouse=960,1080", "15 pad1:ls=0,1");
		// Until fails the test if no rocket exists within 300 frames.
		Play.Until(() => Play.Rocket, 300);
		var rocket = Play.Rocket.GetComponent<RocketController>();
		// Waiting until the rocket is within 8 units brings it close to the keyboard player before
		// fire is pressed.
		Play.Until(() => Vector3.Distance(Play.Rocket.transform.position, Play.Player(0).transform.position) < 8f, 500);
		// Plays one frame with fire at a time until the rocket records a hitter, for at most 20
		// frames.
		Play.Until(() => rocket.lastHit, 20, "fire");
		return rocket;
	}

	[Fact]
	public void JoinSwitchAndLeaveATeam()
	{
		Play.Start(1);
		// Three joins in a row; the checks below expect all three players on orange nodes, and the
		// keyboard player on team 1 with the orange band.
		Play.Lines("5 ,", "5 pad2:left", "5 pad1:left", "10");
		GameObject player = Play.Player(0);
		var team = player.GetComponent<IndividualTeamManager>();
		Assert.Equal(1, team.team);
		Assert.True(At(player, "OrangeSpawn"));
		Assert.Same(Resources.Load("Materials/TeamBandOrange"), Band(player));
		// The name tag must be two words separated by a space, and the player's name canvas must
		// show the same text.
		Assert.Matches("^.+ .+$", team.nameTag);
		Assert.Equal(team.nameTag, player.transform.Find("NameCanvas/Name").GetComponent<Text>().text);
		Assert.Equal(1, Play.Player(2).GetComponent<IndividualTeamManager>().team);
		Assert.True(At(Play.Player(1), "OrangeSpawn"));

		// Another press moves the keyboard player to team 2, onto a blue node with the blue band,
		// checked on a fresh lookup by name.
		Play.Lines("20 .");
		player = Play.Player(0);
		Assert.Equal(2, player.GetComponent<IndividualTeamManager>().team);
		Assert.True(At(player, "BlueSpawn"));
		Assert.Same(Resources.Load("Materials/TeamBandBlue"), Band(player));

		// A third press removes the keyboard player, and the P0 joiner's teamIndex goes back to 0.
		Play.Lines("20 .");
		Assert.Null(Play.Player(0));
		Assert.Equal(0, Play.Get<PressToJoin>("P0").teamIndex);

		// With every orange node taken, a join spawns no one and the game goes on.
		Play.Lines("100", "5 pad3:left", "5 pad4:left", "20 ,", "20 ,");
		// Runs the last join on a worker task and fails if it takes more than 10 seconds, so a
		// join that never finishes fails the test instead of hanging it.
		Assert.True(System.Threading.Tasks.Task.Run(() => Play.Lines("20 ,", "1")).Wait(10000));
		Assert.Null(Play.Player(0));
	}

	[Fact]
	public void ReadyUpAndStartTheMatch()
	{
		Play.Start(1);
		Play.Lines("5 ,");
		Assert.StartsWith("Waiting for more players...", Play.Text("Status"));
		Play.Lines("5 pad1:right", "20");
		// With two players the status shows ready players over the two needed, split by a CR LF
		// line break.
		Assert.Equal("Ready to Start\r\n0 / 2", Play.Text("Status"));
		Play.Lines("2 fire");
		Assert.Equal("Ready to Start\r\n1 / 2", Play.Text("Status"));
		// The second ready starts the match: the status clears and manual spawning is turned off.
		Play.Lines("3 pad1:lb");
		Assert.Equal("", Play.Text("Status"));
		Assert.False(Play.Game.manualSpawnEnabled);
		// A join after the start spawns no one, while the Score text reads 3 and, 50 frames later,
		// 2.
		Play.Lines("30 pad2:left");
		Assert.Null(Play.Player(2));
		Assert.Equal("3", Play.Text("Score"));
		Play.Lines("50");
		Assert.Equal("2", Play.Text("Score"));
	}

	[Fact]
	public void ChooseTheMatchMode()
	{
		Play.Start(1);
		Play.Lines("1");
		// Each backquote press switches the mode text; First to 100 comes with suddenDeathMode
		// false, and Last Team Standing with it true.
		Assert.Equal("Last Team Standing", Play.Text("GameModeText"));
		Play.Lines("1 `");
		Assert.Equal("First to 100", Play.Text("GameModeText"));
		Assert.False(Play.Game.suddenDeathMode);
		Play.Lines("1 `");
		Assert.Equal("Last Team Standing", Play.Text("GameModeText"));
		Assert.True(Play.Game.suddenDeathMode);
	}

	[Fact]
	public void MoveAndAimAPlayer()
	{
		Play.Start(1);
		Play.Lines("5 ,", "5 pad1:right", "40");
		Transform keyboard = Play.Player(0).transform, pad = Play.Player(1).transform;
		// Once the camera leans toward its player, every part of the screen still lies over the floor.
		foreach ((int x, int y) in new[] { (0, 540), (0, 0), (1919, 0), (0, 1079), (1919, 1079) })
		{
			Play.Lines($"2 mouse={x},{y}");
			Ray ray = Camera.main.ScreenPointToRay(new Vector3(x, y, 0));
			// Intersects the mouse ray with the plane y = 0. For example, an origin at height 20
			// with direction.y of -0.5 gives a factor of -40, so the point is origin plus 40
			// direction steps, and 20 + 40 × -0.5 is 0. The player's position is then taken away
			// and the height dropped.
			Vector3 toPoint = ray.origin - ray.direction * (ray.origin.y / ray.direction.y) - keyboard.position;
			toPoint.y = 0f;
			// A dot product above 0.99 means the player faces the floor point to within about
			// eight degrees.
			Assert.True(Vector3.Dot(keyboard.forward, toPoint.normalized) > 0.99f, $"mouse={x},{y}");
		}
		Vector3 keyboardStart = keyboard.position, padStart = pad.position;
		// The keyboard player must end more than 3 units further along z and face toward -x, and
		// the pad player more than 3 units back along z and face +x.
		Play.Lines("25 d mouse=960,1080", "25 pad1:ls=-1,0 pad1:rs=0,-1");
		Assert.True(keyboard.position.z > keyboardStart.z + 3f);
		Assert.True(keyboard.forward.x < -0.5f);
		Assert.True(pad.position.z < padStart.z - 3f);
		Assert.True(pad.forward.x > 0.99f);
	}

	[Fact]
	public void FireTheDeflector()
	{
		Play.Start(1);
		Play.Lines("5 ,", "20");
		Transform player = Play.Player(0).transform;
		var deflector = player.Find("Deflector").GetComponent<SphereCollider>();
		var indicator = player.Find("ArcVisual").GetComponent<MeshRenderer>();
		Assert.Same(Resources.Load("Materials/Unloaded"), indicator.material);
		// The deflector is on for the first ten frames after fire and off on the eleventh; a frame
		// later the indicator shows Unloaded again.
		Play.Lines("1 fire");
		Assert.True(deflector.enabled);
		Assert.Same(Resources.Load("Materials/Active"), indicator.material);
		Play.Lines("9");
		Assert.True(deflector.enabled);
		Play.Lines("1");
		Assert.False(deflector.enabled);
		Play.Lines("1");
		Assert.Same(Resources.Load("Materials/Unloaded"), indicator.material);
		// Holding fire until 57 frames after the first shot does not reopen the deflector, and the
		// indicator shows Loaded 10 frames later.
		Play.Lines("45 fire");
		Assert.False(deflector.enabled);
		Play.Lines("10");
		Assert.Same(Resources.Load("Materials/Loaded"), indicator.material);
	}

	[Fact]
	public void LaunchAndSteerTheRocket()
	{
		Play.Match(3);
		Play.Until(() => Play.Rocket, 200);
		Transform rocket = Play.Rocket.transform;
		// The rocket first appears at LaunchPoint, within 0.01 units.
		Assert.True(Vector3.Distance(GameObject.Find("LaunchPoint").transform.position, rocket.position) < 0.01f);
		Play.Lines("30");
		GameObject target = rocket.GetComponent<RocketController>().targetGameObject;
		// With seed 3, 30 frames later the rocket targets Player(1), and the reticle lies on that
		// target's x and z.
		Assert.Same(Play.Player(1), target);
		Vector3 reticle = GameObject.Find("Reticle(Clone)").transform.position;
		Assert.Equal((target.transform.position.x, target.transform.position.z), (reticle.x, reticle.z));
		Assert.Same(Resources.Load("Materials/RocketOrange"), rocket.GetComponent<MeshRenderer>().material);
		Assert.True(rocket.Find("RocketTrails/Spot Light").GetComponent<Light>().intensity > 0f);
		Assert.Matches(@"^\d+ m/s$", Play.Text("CurrentSpeed"));
		// A dot product above 0.9 keeps the rocket's heading within about 26 degrees of its
		// target.
		Assert.True(Vector3.Dot(rocket.forward, (target.transform.position - rocket.position).normalized) > 0.9f);
	}

	[Fact]
	public void DeflectTheRocket()
	{
		RocketController rocket = Deflect();
		Assert.Same(Play.Player(0), rocket.lastHit);
		Assert.Same(Play.Player(1), rocket.targetGameObject);
		// After the hit the rocket flies along the deflecting player's facing, within about 2.6
		// degrees.
		Assert.True(Vector3.Dot(rocket.transform.forward, Play.Player(0).transform.forward) > 0.999f);
		Assert.NotNull(GameObject.Find("DeflectVFX(Clone)"));
	}

	[Fact]
	public void KillWithTheRocket()
	{
		Deflect();
		GameObject killer = Play.Player(0);
		Play.Until(() => !Play.Player(1), 500);
		var score = killer.GetComponent<IndividualScoreCounter>();
		// One kill takes the bounty level to 1, and the name text takes the colour
		// bountyColors[1].
		Assert.Equal((1, 0, 1), (score.kill, score.assist, score.bountyLevel));
		Assert.Equal(score.bountyColors[1], killer.transform.Find("NameCanvas/Name").GetComponent<Text>().color);
		var boom = GameObject.Find("Explosion(Clone)").GetComponent<AudioSource>();
		Assert.Equal(("Boom", true), (boom.clip.name, boom.isPlaying));
		Assert.NotNull(GameObject.Find("Shockwave(Clone)"));
		Assert.Equal(10, PlayerLoop.Objects.Count(o => o.name == "FXFragment(Clone)"));
		// A deflector opening on the spent rocket no longer sends it at a new target.
		killer.transform.position = Play.Rocket.transform.position;
		// The rocket must vanish within 60 frames of held fire and leave no reticle behind.
		Play.Until(() => !Play.Rocket, 60, "fire");
		Assert.Null(GameObject.Find("Reticle(Clone)"));
	}

	[Fact]
	public void ScoreARound()
	{
		Play.Start(2);
		Play.Lines("5 ,", "5 pad1:right", "5 pad2:right", "20", "2 fire pad1:lb pad2:lb");
		Play.Until(() => Play.Rocket, 200);
		// The Score text at the moment the rocket is destroyed is the amount banked, and it must
		// be positive.
		Play.Until(() => Play.Game.rocketDestroyed, 1000);
		int banked = int.Parse(Play.Text("Score"));
		Assert.True(banked > 0);
		// A frame later Score reads S C O R E, Player(2) is gone, orange's trueScore equals the
		// banked amount, and the speed takes the form > n m/s <.
		Play.Lines("1");
		var team = Play.Get<CurrentTeamScore>("OrangeScore");
		Assert.Null(Play.Player(2));
		Assert.Equal("S C O R E", Play.Text("Score"));
		Assert.Equal(banked, team.trueScore);
		Assert.Matches(@"^> \d+m/s <$", Play.Text("CurrentSpeed"));
		// liveDisplayScore is checked apart from trueScore: ten frames on it reads exactly 11.
		Play.Lines("10");
		Assert.Equal(11, team.liveDisplayScore);
	}

	[Fact]
	public void DecideTheMatch()
	{
		Play.Match(3);
		// With seed 3, once Player(1) is gone the next frame shows A C E; after matchOver the team
		// texts read VICTORY and DEFEAT, and Score reads G A M E.
		Play.Until(() => !Play.Player(1), 1000);
		Play.Lines("1");
		Assert.Equal("A C E", Play.Text("Score"));
		Play.Until(() => Play.Game.matchOver, 500);
		Play.Lines("1");
		Assert.Equal(("VICTORY", "DEFEAT", "G A M E"), (Play.Text("OrangeScore"), Play.Text("BlueScore"), Play.Text("Score")));
	}

	[Fact]
	public void RespawnBetweenRounds()
	{
		Play.Start(3);
		// One backquote press before readying sets the mode that ChooseTheMatchMode shows as First
		// to 100.
		Play.Lines("5 ,", "5 pad1:right", "20 `", "2 fire", "2 pad1:lb");
		Play.Until(() => !Play.Player(1), 1000);
		Play.Until(() => Play.Player(1), 600);
		// The removed Player(1) must return within 600 frames on a blue node and still on team 2.
		Assert.True(At(Play.Player(1), "BlueSpawn"));
		Assert.Equal(2, Play.Player(1).GetComponent<IndividualTeamManager>().team);
	}

	[Fact]
	public void TrainOnADummy()
	{
		Play.Match(2);
		GameObject dummy = GameObject.Find("Training Dummy");
		var chance = dummy.transform.Find("Deflector").GetComponent<DummyChanceScript>();
		var label = dummy.transform.Find("Deflector/% Canvas/% Text").GetComponent<Text>();
		// The moment currentXCount reaches 2 is when the chance is sampled, and the label then
		// shows one decimal and a percent sign.
		Play.Until(() => chance.currentXCount == 2, 1000);
		float second = chance.currentChance;
		Assert.Matches(@"^\d+\.\d%$", label.text);
		// Once the label reads > X <, the chance must be below the sampled value, and the dummy
		// must be destroyed within 500 more frames.
		Play.Until(() => label.text == "> X <", 3000);
		Assert.True(chance.currentChance < second);
		Play.Until(() => !dummy, 500);
	}

	[Fact]
	public void RumbleThePads()
	{
		Play.Start(1);
		Play.Lines("5 pad1:right", "20", "2 pad1:rb");
		InputDevice pad = InputManager.Devices[0];
		// Right after the rb press both motors of the first pad read 0.4, within 0.02, and they
		// must drop to exactly zero within 500 frames.
		Assert.Equal((0.4f, 0.4f), (pad.LeftMotor, pad.RightMotor), new ToleranceComparer(0.02f));
		Play.Until(() => pad.LeftMotor == 0f, 500);
	}

	[Fact]
	public void FollowAndShakeTheCamera()
	{
		Play.Start(1);
		Play.Lines("5 , pad1:right", "20", "2 fire", "2 pad1:lb");
		Transform camera = Camera.main.transform;
		Assert.Same(Play.Player(1), camera.GetComponent<CameraMovement>().player);
		Play.Until(() => Play.Rocket, 200);
		// A positive product of the two z values puts the camera on the same side of z = 0 as
		// Player(1); needing more than 0.1 keeps a zero from passing.
		Assert.True(camera.position.z * Play.Player(1).transform.position.z > 0.1f);
		Play.Until(() => Play.Game.rocketDestroyed, 1000);
		// Moving more than 0.01 in one frame right after the blast counts as shaking; 100 frames
		// later the camera must move less than 0.001 a frame.
		Assert.True(Step(camera) > 0.01f);
		Play.Lines("100");
		Assert.True(Step(camera) < 1e-3f);
	}

	/// <summary>
	/// Returns how far the transform moves during one played frame.
	/// </summary>
	static float Step(Transform t)
	{
		Vector3 before = t.position;
		Play.Lines("1");
		return Vector3.Distance(before, t.position);
	}

	[Fact]
	public void LayerTheMusic()
	{
		Play.Match(3);
		var music = Play.Get<MusicController>("CurrentScore");
		Play.Until(() => Play.Rocket, 200);
		Play.Lines("1");
		// Layer0 plays one frame after the rocket appears; once Game.game is set, the second
		// source gets Layer1 and the current layer becomes 1.
		Assert.Equal(("Layer0", true), (music.audioSources[0].clip.name, music.audioSources[0].isPlaying));
		Play.Until(() => Play.Game.game, 1000);
		Play.Until(() => music.audioSources[1].clip, 500);
		Assert.Equal(1, music.currentMusicLayer);
		Assert.Equal("Layer1", music.audioSources[1].clip.name);
	}

	[Fact]
	public void ReloadTheArena()
	{
		Play.Start(1);
		Play.Lines("5 ,", "1");
		GameController before = Play.Game;
		GameObject keeper = GameObject.Find("Keeper");
		// The p key reloads: the player is gone and a new GameController is found, while Keeper
		// stays the same object, and joining works again after it.
		Play.Lines("1 p");
		Assert.Null(Play.Player(0));
		Assert.NotSame(before, Play.Game);
		Assert.Same(keeper, GameObject.Find("Keeper"));
		Play.Lines("5 ,");
		Assert.NotNull(Play.Player(0));
	}

	[Fact]
	public void KeepLabelsUpright()
	{
		Play.Start(1);
		Play.Lines("5 ,", "5 mouse=0,0", "5 mouse=1900,1000");
		Transform label = Play.Player(0).transform.Find("NameCanvas");
		Assert.True(Play.Player(0).transform.forward.z > 0.5f);
		// Unity's quaternion == is an approximate match, so the name canvas must keep the Euler
		// rotation (90, -90, 0) while the player faces +z.
		Assert.True(label.rotation == Quaternion.Euler(new Vector3(90, -90, 0)));
	}
}
