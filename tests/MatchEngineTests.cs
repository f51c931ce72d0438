using System;
using System.Collections.Generic;
using System.Reflection;
using PlayerIOClient;
using UnityEngine;
using Xunit;

/// <summary>
/// The match engine built as SeController.Start builds it (default fixture: five starters a side,
/// every attribute 0, so maxAccel 7 and maxSpeed 7.2), and its rules worked out by hand.
/// </summary>
public class MatchEngineTests : UnityTestBase
{
	static cSoccerEngine NewEngine()
	{
		GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
		gm.g_fixInfo = new SeFixtureInfo();
		new GameObject("MatchActions").AddComponent<PitchActionsHandler>();
		new GameObject("EffectsController").AddComponent<PitchEffects>();
		return new cSoccerEngine(7529, gm, 0);
	}

	static void Near(float x, float y, float z, v3d v, float tolerance = 0.005f)
	{
		Assert.Equal(x, v.vx, tolerance);
		Assert.Equal(y, v.vy, tolerance);
		Assert.Equal(z, v.vz, tolerance);
	}

	[Fact]
	public void KickedBallFliesBouncesAndRollsToRest()
	{
		cBall ball = NewEngine().match.ball;
		// cMatch.init set gravity 9.81 and ground friction 0.3; air drag 0.1, bounce ratios 0.5 (z) and 0.9 (xy).
		p3d kick = new p3d(new v3d(0f, 0f, 0f), new v3d(10f, 0f, 9.81f));
		ball.kick(kick);

		// x = 10·(1-e^-0.1t)/0.1, z = 9.81t - 4.905t²: apex at 1 s.
		Near(9.516f, 0f, 4.905f, ball.getPosition(1f));
		// lands at 2 s, x = 100·(1-e^-0.2) = 18.127; vx 10·e^-0.2 = 8.187 ×0.9, vz 9.81 ×0.5
		cCurveSection bounce = kick.curveSections[1];
		Assert.Equal(2f, bounce.t, 0.001f);
		Near(18.127f, 0f, 0f, bounce.pos);
		Near(7.369f, 0f, 4.905f, bounce.vel);
		Near(7.009f, 0f, 0f, ball.getVelocity(2.5f));
		// arcs of 1, 0.5 and 0.25 s; the fourth bounce peaks at 0.613²/19.62 = 0.019 < 0.05, so it rolls from 3.75 s
		cCurveSection roll = kick.curveSections[4];
		Assert.Equal(3.75f, roll.t, 0.001f);
		Near(29.334f, 0f, 0f, roll.pos);
		Near(4.509f, 0f, 0f, roll.vel);
		// rolling under friction 0.3 goes on v/0.3 = 15.031 m
		Near(44.365f, 0f, 0f, ball.getPosition(60f));

		// Without checkSides the touchline is no wall: rolling from y 30 at 20 m/s goes on 20/0.3 = 66.667 m.
		ball.kick(new p3d(new v3d(0f, 30f, 0f), new v3d(0f, 20f, 0f)));
		Near(0f, 96.667f, 0f, ball.getPosition(60f), 0.01f);
	}

	[Fact]
	public void BallPathHitsPostOrCrossesGoalMouth()
	{
		cSoccerEngine se = NewEngine();
		cBall ball = se.match.ball;
		cPlayer shooter = se.match.teams["home"].players[2];

		// Rolling from x 40 at 20 m/s: x = 40 + 20·(1-e^-0.3t)/0.3 reaches 52 at t = -ln(0.82)/0.3 = 0.6615, speed 16.4.
		p3d shot = new p3d(new v3d(40f, 0f, 0f), new v3d(20f, 0f, 0f));
		ball.kick(shot);
		v3d[] points = shot.genPoints(ball, 6f, 0.0333333f);
		cCollisionInfo goal = p3d.collidePoints(points, ball, ball.posListLength, se, true);
		Assert.True(goal.hitBoundary);
		Assert.Equal(new[] { 2, 1 }, goal.boundaryInfo);
		Assert.Equal(0.6615f, goal.t, 0.002f);
		Near(16.4f, 0f, 0f, goal.pVel, 0.05f);
		// The crossing segment starts at the sample of 19/30 s, x = 40 + 20·(1-e^-0.19)/0.3, left as it was.
		Near(51.536f, 0f, 0f, goal.p1);
		Near(51.536f, 0f, 0f, points[19]);
		Dictionary<string, object> dead = shooter.createDeadBallEngineStateInfo(goal);
		Assert.Equal(2, (int)dead["engineState"]);

		// Along y = 3.6 the ball meets the +y post (centre y 3.66, radius 0.15) at x = 52 - √(0.15²-0.06²) = 51.8625:
		// t = -ln(1-11.8625·0.3/20)/0.3 = 0.6531, speed 16.441; normal (-0.9165, -0.4), sent back at half speed.
		shot = new p3d(new v3d(40f, 3.6f, 0f), new v3d(20f, 0f, 0f));
		ball.kick(shot);
		points = shot.genPoints(ball, 6f, 0.0333333f);
		cCollisionInfo post = p3d.collidePoints(points, ball, ball.posListLength, se, true);
		Assert.False(post.hitBoundary);
		Assert.Equal(1, post.postIndex);
		Assert.Equal(0.6531f, post.t, 0.002f);
		Near(51.8625f, 3.6f, 0f, post.pos);
		Near(-5.59f, -6.03f, 0f, post.pVel, 0.05f);
		dead = shooter.createDeadBallEngineStateInfo(post);
		Assert.Equal(3, (int)dead["engineState"]);
	}

	[Fact]
	public void Block_WithEveryOutfielderIndependent_FindsNoBlocker()
	{
		cMatch m = NewEngine().match;
		cTeam away = m.teams["away"];
		foreach (KeyValuePair<int, cPlayer> kvp in away.teamPos) {
			if (kvp.Key != 1) kvp.Value.independent = true;
		}
		Assert.Null(away.block(m.teams["home"].players[2], true));
	}

	[Fact]
	public void PlayerRunsReachTheirTargets()
	{
		cSoccerEngine se = NewEngine();
		cTeam home = se.match.teams["home"];
		cPlayer p = home.players[2];
		home.prepareNextState(0f);
		// kick-off place of shirt 2 (see AwaySideIsHomeSideFlipped)
		Near(-39.5f, -11.1f, 0f, p.startPosition);

		// 30 m at 7 m/s with accel 7: 1 s speeding up (3.5 m), then 26.5/7 s, arriving at 4.786 s;
		// braking at 7 starts 0.5 s earlier and lasts 1 s, so the run stops at 5.286 s on the target.
		v3d target = new v3d(-9.5f, -11.1f, 0f);
		Assert.Equal(5.286f, p.move(target, 1, 7f, 0f, 7f), 0.001f);
		Near(-38.625f, -11.1f, 0f, p.getPosition(0.5f));
		Near(-9.5f, -11.1f, 0f, p.getPosition(5.286f));
		Near(0f, 0f, 0f, p.getVelocity(5.286f));
		Near(-9.5f, -11.1f, 0f, p.getPosition(9f));
		// one run per state
		Assert.Equal(0f, p.move(new v3d(0f, 0f, 0f), 1, 7f));

		// the next state starts 2 s in: at -39.5 + 3.5 + 7 = -29 running at 7 m/s
		home.prepareNextState(2f);
		Near(-29f, -11.1f, 0f, p.startPosition);
		Near(7f, 0f, 0f, p.startVelocity);
		// a timed run from there arrives exactly on time, whatever the carried velocity
		v3d end = new v3d(-5f, -5.1f, 0f);
		Assert.Equal(3f, p.move(end, 2, 9f, 3f), 0.001f);
		Near(-5f, -5.1f, 0f, p.getPosition(3f));
	}

	[Fact]
	public void ServerStateSetsClockPositionsAndBall()
	{
		cSoccerEngine se = NewEngine();
		cMatch m = se.match;

		// Written in unsquishState's reading order: 2-byte floats ×100, coords byte·0.5-64,
		// v2d = [x/y sixteenths nibbles, x+128, y+128].
		List<byte> b = new List<byte>();
		Action<float> F = v => { int a = (int)Math.Round(v * 100); b.Add((byte)(a / 256)); b.Add((byte)(a % 256)); };
		Action<int> B = v => b.Add((byte)v);
		Action<float, float> V2 = (x, y) => {
			int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
			B((int)((x - xi) * 16) * 16 + (int)((y - yi) * 16)); B(xi + 128); B(yi + 128);
		};
		Action<float, float, float> V3 = (x, y, z) => { V2(x, y); B((int)((z + 64) * 2)); };

		F(12.5f); F(14f); F(10f); F(150.25f);	// time, next, prev, clock
		B(0x01 | 0x02);	// second half, away in play
		// engine states: next 105 is >= 100, so the clock does not tick while the state is taken in
		B(1); B(105); B(13);
		B(4); B(4); B(2);	// player on ball, next, prev
		B(2); B(1);	// action, prevAction
		for (int i = 1; i <= 5; i++) {
			foreach (int side in new[] { -1, 1 }) {
				B(0);	// no abilities
				if (side < 0 && i == 3) {
					// home 3: (-20.5, 10.25) at (2, -1) m/s, standing at (-18.5, 9.25) from 1 s to 2 s
					B(2); F(2f);
					F(0f); V2(-20.5f, 10.25f); V2(2f, -1f); V2(0f, 0f);
					F(1f); V2(-18.5f, 9.25f); V2(0f, 0f); V2(0f, 0f);
				} else {
					B(1); F(0f);
					F(0f); V2(side * 10f * i, -side * i); V2(0f, 0f); V2(0f, 0f);
				}
			}
		}
		B(0);	// ball free
		V3(10.5f, -3.25f, 1f); V3(5f, 0f, 5f);
		B(1); F(0.3f); F(0.1f);	// one section, friction, air friction
		F(0f); V3(10.5f, -3.25f, 1f); V3(5f, 0f, 5f); V3(0f, 0f, -10f);
		B(0);	// no ability effect
		F(0f);	// no visuals

		m.updateSlave(b.ToArray());
		Assert.Equal(12.5f, m.update(0f, false, 0.0333333f), 0.001f);

		Assert.Equal(12.5f, m.time, 0.001f);
		Assert.Equal(14f, m.nextStateTime, 0.001f);
		Assert.Equal(150.25f, m.clock, 0.001f);
		Assert.Equal(1, m.currentPeriod);
		Assert.Equal("away", m.teamInPlay);
		Assert.Equal(4, m.playerOnBall);
		Assert.Equal(-1, m.abilityEffect);

		cTeam home = m.teams["home"], away = m.teams["away"];
		Near(20f, -2f, 0f, away.players[2].getPosition(0f));
		Near(-19.5f, 9.75f, 0f, home.players[3].getPosition(0.5f));
		Near(-18.5f, 9.25f, 0f, home.players[3].getPosition(5f));
		Assert.Same(home.players[3], home.teamPos[3]);
		Assert.False(home.playerCache[6].onPitch);
		// flight: x = 10.5 + 5·(1-e^-0.05)/0.1 = 12.939, z = 1 + 2.5 - 5·0.25
		Near(12.939f, -3.25f, 2.25f, m.ball.getPosition(0.5f));
	}

	[Fact]
	public void QueuedServerState_StartingBeforeTheLastQueuedOneStops_CutsThatOneShort()
	{
		cMatch m = NewEngine().match;
		byte[] first = { 0x04, 0xE2, 0x05, 0x78 };	// 12.50 to 14.00
		m.updateSlave(first);
		byte[] later = { 0x05, 0x78, 0x06, 0x40 };	// 14.00 to 16.00: starts as the first stops, both kept
		m.updateSlave(later);
		Assert.Equal(new byte[] { 0x04, 0xE2, 0x05, 0x78 }, first);
		byte[] cut = { 0x05, 0xDC, 0x06, 0xA4 };	// 15.00 to 17.00: the one before now stops at 15.00
		m.updateSlave(cut);
		Assert.Equal(new byte[] { 0x05, 0x78, 0x05, 0xDC }, later);
		Assert.Equal(new byte[] { 0x05, 0xDC, 0x06, 0xA4 }, cut);
	}

	[Fact]
	public void OwnGoalAfterASubstitution_IsProcessedAndTheAssisterIsCredited()
	{
		cMatch m = NewEngine().match;
		SeController se = new GameObject("PitchHolder").AddComponent<SeController>();
		se.enabled = false;
		se.ball = new GameObject("BallSprite");
		new GameObject("ParticlesBallTrail").AddComponent<ParticleSystem>().transform.SetParent(se.ball.transform, false);
		m.setController(se);
		foreach (cTeam team in m.teams.Values) {
			foreach (cPlayer p in team.playerCache.Values) {
				p.currentObject = new GameObject("PitchPlayer");
				new GameObject("Sprite").AddComponent<Animator>().transform.SetParent(p.currentObject.transform, false);
			}
		}
		// Shirt 6 comes on for shirt 3, so home's numbers on the pitch are 1, 2, 4, 5 and 6.
		cTeam home = m.teams["home"];
		home.stateSubOn(6, 3);
		home.prepareNextState(0f);
		Assert.Equal(new[] { 1, 2, 4, 5, 6 }, home.players.Keys);

		// The ball lies in the goal that home attacks; away's shirt 2 put it there off home's shirt 6.
		m.ball.kick(new p3d(new v3d(53f, 0f, 0f), new v3d(0.1f, 0f, 0f)));
		m.engineState = 2;
		m.engineStateInfo = new Dictionary<string, object> { { "players", new[] { new cPlayerID(2, "away"), new cPlayerID(6, "home") } } };
		float form = home.players[6].formAddons;
		cPlayResult goal = m.processOutOfPlay();
		Assert.Equal(224, goal.engineState);
		Assert.Equal("home", goal.teamInPlay);
		Assert.Equal(form + 1, home.players[6].formAddons);
	}

	[Fact]
	public void TechniqueCard_OnExpiry_GivesTheCarrierHisTechniqueBack()
	{
		// Cards 15, 8 and 12 are played alike: they scale the ball carrier's technique (card slot 9).
		cPlayer carrier = NewEngine().match.teams["away"].players[2];
		carrier.cards[9].setScale(0.6f);
		carrier.cardList.Add(new cTeamCard(8, new float[] { 0f, 0f, 1f }, new Dictionary<string, object>()));
		carrier.updateCards(0.5f);
		Assert.Equal(0.6f, carrier.cards[9].scale);
		carrier.updateCards(0.5f);
		Assert.Equal(1f, carrier.cards[9].scale);
		Assert.Empty(carrier.cardList);
	}

	[Fact]
	public void PenaltyAreaAndFreeKickType()
	{
		cSoccerEngine se = NewEngine();
		// the area attacked: x·dir >= 52 - 16.5, |y| <= 40.3/2
		Assert.True(se.inPenaltyArea(new v3d(40f, 20f, 0f), 1));
		Assert.False(se.inPenaltyArea(new v3d(35f, 0f, 0f), 1));
		Assert.False(se.inPenaltyArea(new v3d(40f, 20.5f, 0f), 1));
		Assert.False(se.inPenaltyArea(new v3d(40f, 0f, 0f), -1));
		Assert.True(se.inPenaltyArea(new v3d(-40f, -10f, 0f), -1));

		// central (|y| < 20) is direct within 20 + (30-20)·0.5 = 25 m of the goal line; wide within 30 m is crossed
		cMatch m = se.match;
		cPlayer taker = m.teams["home"].players[4];
		Assert.Equal("direct", m.getFreeKickType(new v3d(28f, 5f, 0f), taker, 1));
		Assert.Equal("indirect", m.getFreeKickType(new v3d(26f, 5f, 0f), taker, 1));
		Assert.Equal("wide", m.getFreeKickType(new v3d(23f, -25f, 0f), taker, 1));
		Assert.Equal("indirect", m.getFreeKickType(new v3d(21f, -25f, 0f), taker, 1));
		Assert.Equal("direct", m.getFreeKickType(new v3d(-28f, -5f, 0f), taker, -1));
	}

	[Fact]
	public void AwaySideIsHomeSideFlipped()
	{
		cMatch m = NewEngine().match;
		// Arena formation: keeper (0, 50)%, shirts 2-3 at (0, 20/80)%, 4-5 at (100, 20/80)%; own half from
		// x 12.5 to 52 and y 2 to 76: keeper (-52, 0), shirt 2 (-39.5, 15.6·74/78 + 2 - 39 = -22.2);
		// shirts below 4 have y halved at kick-off. The away side (goalDirection -1) gets x and y negated.
		Assert.Equal(-1, m.teams["away"].goalDirection);
		Near(-39.5f, -11.1f, 0f, m.teams["home"].players[2].getPosition(0f));
		Near(39.5f, 11.1f, 0f, m.teams["away"].players[2].getPosition(0f));
		Near(52f, 0f, 0f, m.teams["away"].players[1].getPosition(0f));
	}

	[Fact]
	public void HeldTackleButton_ReleasedAfterMaxHold_SendsOneTackle()
	{
		// The opponent is in play and shirt 3 is picked, so the sliding tackle button (type 3) sends
		// one UseAction on each release.
		cSoccerEngine engine = NewEngine();
		engine.match.teamInPlay = "away";
		SeController se = new GameObject("PitchHolder").AddComponent<SeController>();
		se.enabled = false;
		se.sm = engine;
		se.barOverridingPlayerNum = 3;
		PlayerIOMultiplayer mp = new GameObject("Multiplayer").AddComponent<PlayerIOMultiplayer>();
		List<string> sent = new List<string>();
		typeof(PlayerIOMultiplayer).GetField("connection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mp, new Connection(m => sent.Add(m.Type)));
		new GameObject("PitchInput").AddComponent<PitchInputHandler>();
		PitchHoldableButton button = new GameObject("TackleButton").AddComponent<PitchHoldableButton>();
		button.buttonType = 3;
		button.chargable = false;
		PlayerLoop.Step(0f);

		// Held past the 1 s maximum the tackle fires by itself; the finger lifted later fires nothing more.
		button.OnPointerDown(null);
		for (int i = 0; i < 45; i++) PlayerLoop.Step(1f / 30f);
		Assert.Single(sent);
		button.OnPointerUp(null);
		for (int i = 0; i < 15; i++) PlayerLoop.Step(1f / 30f);
		Assert.Equal(new[] { "UseAction" }, sent);
	}
}
