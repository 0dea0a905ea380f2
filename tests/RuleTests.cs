/*
 * Checks the rules beneath the jobs through the same Play start. Several tests write fields
 * directly (bounty level, last hitters, team scores, dummy count) or call a game method, so a rule
 * is reached without playing a whole match. Seeds and frame counts fix the timing each assert
 * depends on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on, through the same start.
public class RuleTests
{
	[Fact]
	public void ReadyNeedsTwoThirdsOfThePlayersAndAtLeastTwo()
	{
		Play.Start(1);
		// The keyboard player readies alone, yet the lobby is not ready and still waits for
		// players.
		Play.Lines("5 ,", "20", "2 fire");
		Assert.False(Play.Game.lobbyReadyStatus);
		Assert.StartsWith("Waiting for more players...", Play.Text("Status"));
		Play.Lines("5 pad1:right", "5 pad2:right", "5 pad3:left", "20");
		// Four players have joined, and two thirds of four is about 2.67, so three readies are
		// needed; the status shows ready over needed, 1 / 3 from the keyboard's earlier ready.
		Assert.Equal("Ready to Start\r\n1 / 3", Play.Text("Status"));
		Play.Lines("3 pad1:lb");
		Assert.Equal("Ready to Start\r\n2 / 3", Play.Text("Status"));
		// Two of the three readies needed leave lobbyReadyStatus false; the third sets it.
		Assert.False(Play.Game.lobbyReadyStatus);
		Play.Lines("3 pad2:lb");
		Assert.True(Play.Game.lobbyReadyStatus);
	}

	[Fact]
	public void TargetingFavoursABountyOnTheOtherTeamAndSkipsTheDeflector()
	{
		Play.Start(1);
		Play.Lines("5 ,", "5 pad1:right", "5 pad2:right", "1");
		GameObject keyboard = Play.Player(0), plain = Play.Player(1), wanted = Play.Player(2);
		// Calls the targeting method 200 times and counts how often it returns the given object.
		int Picks(GameObject deflector, int team, GameObject target) => Enumerable.Range(0, 200).Count(_ => Play.Game.randomTargetTeamStreakBiased(deflector, team) == target);
		int even = Picks(keyboard, 2, wanted);
		wanted.GetComponent<IndividualScoreCounter>().bountyLevel = 5;
		// A bounty level of 5 must add more than 40 picks out of 200 over the first count.
		int biased = Picks(keyboard, 2, wanted);
		Assert.True(biased > even + 40, even + " then " + biased);
		// In 200 calls each, neither the deflector passed in nor the training dummy is ever
		// returned.
		Assert.Equal(0, Picks(keyboard, 2, keyboard) + Picks(keyboard, 2, GameObject.Find("Training Dummy")));
		Play.Lines("20 ,", "1");
		Assert.Equal(0, Picks(plain, 1, plain));
	}

	[Fact]
	public void KillAndAssistAreCreditedOnlyAcrossTeams()
	{
		Play.Start(4);
		Play.Lines("5 ,", "5 pad1:right", "5 pad2:right", "20", "2 fire pad1:lb pad2:lb", "15 pad1:ls=0,-1");
		Play.Until(() => Play.Rocket, 200);
		Play.Lines("1");
		var rocket = Play.Rocket.GetComponent<RocketController>();
		GameObject victim = Play.Player(1), teammate = Play.Player(2), opponent = Play.Player(0);
		Assert.Same(victim, rocket.targetGameObject);
		Play.Until(() => Vector3.Distance(rocket.transform.position, victim.transform.position) < 4f, 500);
		// Once the rocket is within 4 units, the victim's teammate is made the last hitter and the
		// opponent the one before, so only the opponent's assist may rise.
		rocket.lastHit = teammate;
		rocket.lastLastHit = opponent;
		Play.Until(() => !victim, 50);
		var team = teammate.GetComponent<IndividualScoreCounter>();
		var other = opponent.GetComponent<IndividualScoreCounter>();
		Assert.Equal((0, 0, 0, 1), (team.kill, team.assist, other.kill, other.assist));
	}

	[Fact]
	public void ANeutralVictimBanksNothing()
	{
		Play.Match(2);
		// The dummy's deflector collider is turned off, and after the rocket is destroyed both
		// team scores stay at zero.
		GameObject.Find("Training Dummy").transform.Find("Deflector").GetComponent<SphereCollider>().enabled = false;
		Play.Until(() => Play.Rocket, 200);
		Play.Until(() => Play.Game.rocketDestroyed, 1000);
		Play.Lines("1");
		Assert.Equal("S C O R E", Play.Text("Score"));
		Assert.Equal((0, 0), (Play.Get<CurrentTeamScore>("OrangeScore").trueScore, Play.Get<CurrentTeamScore>("BlueScore").trueScore));
	}

	[Fact]
	public void FirstToModeEndsAtTheGoal()
	{
		Play.Start(1);
		Play.Lines("5 ,", "5 pad1:right", "20 `", "2 fire", "3 pad1:lb");
		CurrentTeamScore orange = Play.Get<CurrentTeamScore>("OrangeScore"), blue = Play.Get<CurrentTeamScore>("BlueScore");
		// Orange is set to the goal of 100 and blue one short; the match is still on after 99
		// frames, and orange shows VICTORY two frames later.
		orange.trueScore = 100;
		blue.trueScore = 99;
		Play.Lines("99");
		Assert.False(Play.Game.matchOver);
		Play.Lines("2");
		Assert.Equal(("VICTORY", "DEFEAT"), (Play.Text("OrangeScore"), Play.Text("BlueScore")));
	}

	[Fact]
	public void ASpawnNodeIsBlockedWhileAPlayerStandsOnIt()
	{
		Play.Start(1);
		// Picks the orange node nearest the keyboard player, so Player(0) must exist when it is
		// called.
		SpawnColliderCheck Node() => GameObject.FindGameObjectsWithTag("OrangeSpawn").Select(n => n.GetComponent<SpawnColliderCheck>())
			.OrderBy(n => Vector3.Distance(n.transform.position, Play.Player(0).transform.position)).First();
		Play.Lines("5 ,");
		SpawnColliderCheck node = Node();
		// Joining blocks the node, and walking away with w for 20 frames frees it.
		Assert.False(node.available);
		Play.Lines("20 w");
		Assert.True(node.available);
		Play.Lines("20 ,", "20 ,");
		node = Node();
		Play.Lines("5 ,");
		// The node is still blocked 5 and 55 frames into the next join and free again by 115.
		Assert.False(node.available);
		Play.Lines("50");
		Assert.False(node.available);
		Play.Lines("60");
		Assert.True(node.available);
	}

	[Fact]
	public void TheDummysChanceFallsToItsFloor()
	{
		Play.Match(2);
		var chance = GameObject.Find("Training Dummy").transform.Find("Deflector").GetComponent<DummyChanceScript>();
		chance.currentXCount = 40;
		Play.Until(() => chance.currentXCount == 41, 1000);
		// Waiting from a count of 40 to 41 shows the chance held at its floor of 0.125, printed as
		// 12.5%.
		Assert.Equal(0.125f, chance.currentChance);
		Assert.Equal("12.5%", chance.transform.Find("% Canvas/% Text").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void APadsDeflectorHitAddsRumble()
	{
		Play.Match(3);
		Play.Lines("1 pad1:rs=0,1");
		Play.Until(() => Play.Rocket, 200);
		var rocket = Play.Rocket.GetComponent<RocketController>();
		var rumble = Play.Get<ControllerVibrationManager>("P1");
		Play.Until(() => Vector3.Distance(rocket.transform.position, Play.Player(1).transform.position) < 8f, 500);
		Play.Lines("1 pad1:rb");
		float before = 0f;
		// before is updated on each check made before lastHit is set, so it holds the value from
		// the frame just ahead of the hit; the hit must raise it by more than 0.3.
		Play.Until(() => { if (rocket.lastHit) return true; before = rumble.dualVibration; return false; }, 20);
		Assert.Same(Play.Player(1), rocket.lastHit);
		Assert.True(rumble.dualVibration > before + 0.3f, before + " -> " + rumble.dualVibration);
	}

	[Fact]
	public void AnExplosionNearTheCameraShakesItMore()
	{
		Play.Start(1);
		Play.Lines("200");
		Transform camera = Camera.main.transform;
		// Places a Blast object straight below the camera at the given distance and shakes toward
		// it, keeping the largest move in one frame over ten frames; 100 more frames let the
		// camera settle before the next call.
		float Shake(float distance)
		{
			var blast = new GameObject("Blast");
			blast.transform.position = camera.position + Vector3.up * -distance;
			camera.GetComponent<CameraMovement>().camShake(blast.transform);
			float most = 0f;
			for (int i = 0; i < 10; i++)
			{
				Vector3 before = camera.position;
				Play.Lines("1");
				// Clamping to between most and float.MaxValue keeps the larger of the two, a
				// running maximum.
				most = Mathf.Clamp(Vector3.Distance(before, camera.position), most, float.MaxValue);
			}
			Play.Lines("100");
			return most;
		}
		// A blast 10 units away must shake more than one at 40, which must still move over 0.01;
		// at 60 units the move stays under 1e-4.
		float near = Shake(10f), far = Shake(40f);
		Assert.True(near > far && far > 0.01f, near + " / " + far);
		Assert.True(Shake(60f) < 1e-4f);
	}
}
