/*
 * Covers the world outside the menus: driving, the desert chunks and their terrain, the dust
 * storm, walking on foot and the camera. Each test builds a fresh world and usually leaves the
 * menu and waits. It then moves objects directly or holds input axes through the host before
 * reading components and printed screens. Several expected values depend on the step length the
 * host advances by, the car's starting pose and the terrain seed staying the same between runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DrivingTests
{
	/// <summary>
	/// A fresh world past the menu after 60 waits, by which time the tests expect the car to be
	/// grounded near x 500.
	/// </summary>
	static World Driving()
	{
		var world = new World();
		world.Run("hold Space 1", "wait 60");
		return world;
	}

	static RepairEntity Part(World world, string name) => world.Car.AllRepairEntities.First(p => p.Name == name);

	[Fact]
	public void ThrottleRampsTorqueAndDrivesAlongTheRoad()
	{
		var world = Driving();
		var car = world.Car;
		var rear = car.axleInfos[1].leftWheel;
		// The car starts at x 500, the same x the stops stand on.
		Assert.InRange(car.transform.position.x, 499.9f, 500.1f);
		Assert.True(car.IsGrounded);
		// Motor torque ramps with revs: just over 100 after a short hold, and over 500 after a
		// long one that also carries the car beyond z 15.
		world.Run("hold Vertical=1 2");
		Assert.InRange(rear.motorTorque, 100f, 110f);
		world.Run("hold Vertical=1 100");
		Assert.True(rear.motorTorque > 500f);
		Assert.True(car.transform.position.z > 15f);
		Assert.True(car.GetComponent<Rigidbody>().velocity.z > 3f);

		// A broken engine block cuts torque to a fifth. The expected value rebuilds the torque
		// from the car's own minimum, maximum and normalised revs, so it tracks any change to
		// those.
		Part(world, "Engine Block").health = 0;
		world.Run("hold Vertical=1 2");
		float torque = car.minMotorTorque + car.NormalizedRevs * (car.maxMotorTorque - car.minMotorTorque);
		Assert.Equal(0.2f * torque, rear.motorTorque, 1);
	}

	[Fact]
	public void SteeringEasesWithinTheTurnPartsAndTurnsTheCar()
	{
		var world = Driving();
		var car = world.Car;
		// With the right turn broken, steering right eases up over time and stops near 6, while
		// steering left still reaches −30. The car's yaw after turning right lies between 1 and
		// 90.
		Part(world, "Right Turn").health = 0;
		world.Run("hold Vertical=1 Horizontal=1 2");
		Assert.InRange(car.Steering, 0.1f, 2f);
		world.Run("hold Vertical=1 Horizontal=1 150");
		Assert.InRange(car.Steering, 5.9f, 6.1f);
		Assert.True(car.transform.eulerAngles.y > 1f && car.transform.eulerAngles.y < 90f);
		world.Run("hold Vertical=1 Horizontal=-1 300");
		Assert.InRange(car.Steering, -30.1f, -29.9f);
	}

	[Fact]
	public void HandbrakeLoosensAndBrakesTheRear()
	{
		var world = Driving();
		var car = world.Car;
		// While the handbrake is held, each rear wheel gets a brake torque of 0.05 and sideways
		// stiffness 3, the front gets no brake, and the handbrake visual's z angle passes 300.
		// After release the rear returns to 0 brake and stiffness 6.
		world.Run("hold Vertical=1 50", "hold Handbrake 30");
		var rear = car.axleInfos[1];
		Assert.Equal(0.05f, rear.leftWheel.brakeTorque);
		Assert.Equal(3f, rear.leftWheel.sidewaysFriction.stiffness, 3);
		Assert.Equal(0f, car.axleInfos[0].leftWheel.brakeTorque);
		Assert.True(World.Field<Transform>(car, "HandbrakeVisual").localEulerAngles.z > 300f);
		world.Run("wait 30");
		Assert.Equal(0f, rear.leftWheel.brakeTorque);
		Assert.Equal(6f, rear.leftWheel.sidewaysFriction.stiffness, 3);
	}

	[Fact]
	public void RevvingWearsTheSkisAndTheHullShrinksTheCage()
	{
		var world = Driving();
		var car = world.Car;
		// Shifted 60 along x, long throttle wears each ski below 100 while the four main parts
		// stay at full health.
		car.transform.position += new Vector3(60, 0, 0);
		world.Run("hold Vertical=1 400");
		Assert.All(car.AllRepairEntities.Skip(4), ski => Assert.True(ski.health < 100));
		Assert.All(car.AllRepairEntities.Take(4), part => Assert.Equal(100, part.health));
		var cage = car.GetComponentsInChildren<CapsuleCollider>()[0];
		// With the hull at 0, the first capsule collider shrinks to radius 0.12 within one wait.
		Part(world, "Hull").health = 0;
		world.Run("wait 1");
		Assert.Equal(0.12f, cage.radius, 3);
	}

	[Fact]
	public void DustAndThePuffOnlyOnLanding()
	{
		var world = Driving();
		var effects = world.Car.GetComponentsInChildren<MovementEffects>()[0];
		// Each landing adds 30 puffs, as the later +30 shows, and the count already starts at one
		// such burst. Driving on the ground adds none, the trail emits, and the dust moves
		// backward along z.
		int puffs = effects.dustPuffPar.EmitCount;
		Assert.Equal(30, puffs);
		world.Run("hold Vertical=1 60");
		Assert.Equal(puffs, effects.dustPuffPar.EmitCount);
		Assert.True(effects.dustTrailPar.emission.enabled);
		Assert.True(effects.dustPar.velocityOverLifetime.z.constant < -1f);
		// Lifting the car 8 leaves it airborne, which stops the trail; once it lands, the count
		// rises by exactly one burst.
		world.Car.transform.position += new Vector3(0, 8, 0);
		world.Run("wait 2");
		Assert.False(effects.dustTrailPar.emission.enabled);
		world.Run("wait 80");
		Assert.Equal(puffs + 30, effects.dustPuffPar.EmitCount);
		// After landing, the dangle's Planets faces along the velocity and Moons has a nonzero
		// local yaw.
		var dangle = world.Car.GetComponentsInChildren<CarDangle>()[0];
		Assert.True(Vector3.Dot(dangle.Planets.forward, world.Car.GetVelocity().normalized) > 0.9f);
		Assert.NotEqual(0f, dangle.Moons.localEulerAngles.y);
	}
}

public class DesertTests
{
	/// <summary>
	/// The terrain chunks under the path spawner, in hierarchy order.
	/// </summary>
	static Terrain[] Chunks() => Object.FindObjectOfType<DesertPathSpawner>().GetComponentsInChildren<Terrain>();

	[Fact]
	public void ChunksSpawnAheadLinkedAndTheOldestGoes()
	{
		var world = new World();
		world.Run("wait 1");
		var chunks = Chunks();
		// Three chunks start 1000 apart from z 0 and are linked as terrain neighbours. Moving the
		// car to z 1500 adds a chunk at 3000 and destroys the one at 0 together with its stops.
		Assert.Equal(new[] { 0f, 1000f, 2000f }, chunks.Select(c => c.transform.position.z));
		Assert.Same(chunks[1], chunks[0].topNeighbor);
		Assert.Same(chunks[0], chunks[1].bottomNeighbor);
		var firstStop = chunks[0].GetComponentsInChildren<TruckStop>().FirstOrDefault();

		world.Car.transform.position = new Vector3(560, 30, 1500);
		world.Run("wait 2");
		chunks = Chunks();
		Assert.Equal(new[] { 1000f, 2000f, 3000f }, chunks.Select(c => c.transform.position.z));
		Assert.True(firstStop == null);
		Assert.Same(chunks[2], chunks[1].topNeighbor);
	}

	[Fact]
	public void EachChunkHasHeightsSplatStopsOnFlatGroundLandmarksAndRocks()
	{
		var world = new World();
		world.Run("wait 1");
		var chunk = Chunks()[0];
		var data = chunk.terrainData;
		// The chunk's terrain data is a clone; its heights must vary, with over 100 distinct
		// values, and the three splat weights at a point sum to 1.
		Assert.Contains("(Clone)", data.name);
		var heights = data.GetHeights(0, 0, data.heightmapResolution, data.heightmapResolution);
		Assert.True(heights.Cast<float>().Distinct().Count() > 100);
		var splat = data.GetAlphamaps(0, 0, data.alphamapWidth, data.alphamapHeight);
		Assert.Equal(1f, splat[3, 0, 0] + splat[3, 0, 1] + splat[3, 0, 2], 3);

		var stops = chunk.GetComponentsInChildren<TruckStop>();
		// A chunk has five stops, 200 apart from z 100, all on x 500.
		Assert.Equal(new[] { 100f, 300f, 500f, 700f, 900f }, stops.Select(s => s.transform.position.z));
		int last = data.heightmapResolution - 1;
		foreach (var stop in stops)
		{
			var p = stop.transform.position;
			Assert.Equal(500f, p.x);
			// Maps the stop's x and z to heightmap indices over resolution − 1 cells, and its
			// height less 0.05 to the 0..1 height scale. That cell and the next diagonal cell must
			// both match, so the ground is levelled under the stop.
			int x = (int)(p.x / data.size.x * last), z = (int)(p.z / data.size.z * last);
			float ground = (p.y - 0.05f) / data.size.y;
			Assert.InRange(heights[z, x] - ground, -0.002f, 0.002f);
			Assert.InRange(heights[z + 1, x + 1] - ground, -0.002f, 0.002f);
		}
		var children = Enumerable.Range(0, chunk.transform.childCount).Select(chunk.transform.GetChild).ToArray();
		// Five children hold a FlatSpot, one per stop, and at least one child is named Rock….
		Assert.Equal(5, children.Count(c => c.GetComponentsInChildren<FlatSpot>().Length > 0));
		Assert.Contains(children, c => c.name.StartsWith("Rock"));

		// A splat map finer than the heightmap: every row of every band gets its weights.
		var spawner = Object.FindObjectOfType<DesertPathSpawner>();
		// The resolution is set on the prefab so the chunk spawned next takes it, and that chunk
		// is the last one in hierarchy order.
		spawner.Prefab.GetComponent<Terrain>().terrainData.alphamapResolution = 130;
		spawner.SpawnNextChunk();
		world.Run("wait 1");
		var fine = Chunks().Last().terrainData.GetAlphamaps(0, 0, 130, 130);
		Assert.All(Enumerable.Range(0, 130 * 130), i => Assert.Equal(1f, fine[i / 130, i % 130, 0] + fine[i / 130, i % 130, 1] + fine[i / 130, i % 130, 2], 3));
	}

	[Fact]
	public void DunesKeepTheirShapeWhereTheSkewedCoordinateIsNegative()
	{
		// Only the first dune layer has height, and 50 samples along y at x 1000 must vary rather
		// than lie flat.
		var sand = new DesertTerrain.SandGenerator { duneHeight = new[] { 0.02f, 0f, 0f } };
		Assert.True(Enumerable.Range(0, 50).Select(y => sand.SandHeight(1000, y * 2)).Distinct().Count() > 10);
	}

	[Fact]
	public void TheFixedSeedBuildsTheSameChunkTwice()
	{
		// Two separate worlds must give identical heights for the second chunk.
		new World().Run("wait 1");
		var data = Chunks()[1].terrainData;
		var first = data.GetHeights(0, 0, data.heightmapResolution, data.heightmapResolution);
		new World().Run("wait 1");
		data = Chunks()[1].terrainData;
		Assert.Equal(first, data.GetHeights(0, 0, data.heightmapResolution, data.heightmapResolution));
	}
}

public class StormTests
{
	[Fact]
	public void HoldsUntilZ400ThenFollowsAndTakesThePlayer()
	{
		// The storm waits at z −300 until the car passes z 400, then moves 10 in 50 waits and
		// keeps closing in as the car goes on. Set just behind the car, it ends the run, and the
		// reload 250 to 260 steps later destroys it.
		var world = new World();
		world.Run("hold Space 1", "wait 50");
		var storm = Object.FindObjectOfType<DustStorm>().transform;
		Assert.Equal(-300f, storm.position.z);

		world.Car.transform.position = new Vector3(560, 30, 450);
		world.Run("wait 50");
		Assert.Equal(-290f, storm.position.z, 1);
		world.Car.transform.position = new Vector3(560, 30, 2100);
		world.Run("wait 50");
		Assert.True(storm.position.z > -270f);

		storm.position = new Vector3(500, 0, 2099);
		var screen = world.Run("wait 20", "show");
		Assert.Contains("GameOver/Reason: The Storm Took You", screen);
		Assert.InRange(World.Field<CanvasGroup>(world.UI, "_gameOverPanel").alpha, 0.1f, 0.2f);
		world.Run("wait 230");
		Assert.False(storm == null);
		world.Run("wait 10");
		Assert.True(storm == null);
	}
}

public class OnFootTests
{
	/// <summary>
	/// Turning left puts the door under the view, and Interact swaps the car for the walking
	/// player.
	/// </summary>
	static World OnFoot()
	{
		var world = new World();
		world.Run("hold Space 1", "wait 60", "hold MouseX=-2 12", "wait 10");
		Assert.Equal("Door", CameraController.Instance.HighlightedItem.Name);
		world.Run("hold Interact 1", "wait 5");
		return world;
	}

	[Fact]
	public void TheDoorSwapsCarAndPlayerWhoWalksAndJumpsOnlyWhenGrounded()
	{
		var world = OnFoot();
		var player = Object.FindObjectOfType<Player>();
		Assert.NotNull(player);
		Assert.False(world.Car.EngineOn);
		Assert.False(world.Car.enabled);
		Assert.Null(player.transform.parent);
		// The player is unparented and placed 2.5 from the car, on the ground.
		Assert.Equal(2.5f, (player.transform.position - world.Car.transform.position).magnitude, 1);
		Assert.True(player.grounded);

		var start = player.transform.position;
		world.Run("hold Vertical_FPS=1 20");
		Assert.True(player.transform.position.z - start.z > 1f);
		// A jump rises faster than 5. A second jump in the air adds nothing, since the rising
		// speed only falls. After landing, a jump while walking keeps the horizontal speed at
		// MoveSpeed.
		world.Run("hold Jump 1");
		Assert.True(player.body.velocity.y > 5f);
		world.Run("wait 5");
		float rising = player.body.velocity.y;
		Assert.False(player.grounded);
		world.Run("hold Jump 1");
		Assert.True(player.body.velocity.y < rising);
		world.Run("wait 100");
		Assert.True(player.grounded);
		world.Run("hold Vertical_FPS=1 Jump 3");
		Assert.True(player.body.velocity.y > 5f);
		Assert.Equal(player.MoveSpeed, new Vector3(player.body.velocity.x, 0, player.body.velocity.z).magnitude, 2);
	}

	[Fact]
	public void TheBackDoorTakesThePlayerBackIntoTheCar()
	{
		var world = OnFoot();
		// The turn and the walk bring the back door into view. Using it restarts the engine and
		// the stats panel and lets the car drive again, and the front door still leaves the car
		// afterwards.
		world.Run("hold MouseX=-1.34 1", "hold Vertical_FPS=1 1", "wait 80");
		Assert.Equal("Back Door", Object.FindObjectOfType<Player>().HighlightedItem.Name);
		var screen = world.Run("hold Interact 1", "wait 5", "show");
		Assert.True(world.Car.EngineOn);
		Assert.DoesNotContain("on foot", screen);
		Assert.Contains("RepairStat(Clone)/Name: Hull", screen);
		float z = world.Car.transform.position.z;
		world.Run("hold Vertical=1 50");
		Assert.True(world.Car.transform.position.z - z > 2f);

		world.Run("hold MouseX=-2 12", "wait 10", "hold Interact 1", "wait 5");
		Assert.NotNull(Object.FindObjectOfType<Player>());
		Assert.False(world.Car.EngineOn);
	}

	[Fact]
	public void HeatBuildsOutsideASafeZoneAndResetsInside()
	{
		var world = OnFoot();
		var player = Object.FindObjectOfType<Player>();
		// Opacity is read from the vignette in the player's post-processing profile.
		player.screenEffects.profile.TryGetSettings(out UnityEngine.Rendering.PostProcessing.Vignette vignette);
		var breathing = World.Field<ZHandle>(player, "breathingHandle");
		// Heat grows with time: after 445 steps, 5 in OnFoot plus 440, at 0.02 each, opacity is
		// 445 × 0.02 / 45 ≈ 0.198. Breathing stays silent until more heat has built up.
		world.Run("wait 440");
		Assert.Equal(0f, breathing.Volume);
		Assert.Equal(445 * 0.02f / 45f, vignette.opacity.value, 3);
		world.Run("wait 200");
		Assert.True(breathing.Volume > 0.05f);

		var stop = Object.FindObjectOfType<TruckStop>();
		// Inside a stop's zone, breathing and vignette both drop to 0 at once. A point 40 along z
		// is outside the zone, where 1700 more steps end the run with death by exposure.
		player.body.position = stop.transform.position + Vector3.up;
		world.Run("wait 5");
		Assert.True(player.inSafeZone);
		Assert.Equal(0f, breathing.Volume);
		Assert.Equal(0f, vignette.opacity.value);

		player.body.position = stop.transform.position + new Vector3(0, 1, 40);
		var screen = world.Run("wait 1700", "show");
		Assert.False(player.inSafeZone);
		Assert.Contains("GameOver/Reason: You died of exposure", screen);
		Assert.InRange(World.Field<CanvasGroup>(world.UI, "_gameOverPanel").alpha, 0.9f, 1f);
	}
}

public class CameraTests
{
	[Fact]
	public void MouseLookIsClampedAndHighlightsWithAHintThatFades()
	{
		// The camera starts on the radio, and turning left finds the door with its hint fully
		// shown. Turning further clears the highlight and the hint fades to 0. Yaw stops at 280
		// and pitch at 280 or 80, so look is clamped to 80 either side, and a click with the
		// cursor shown locks it again.
		var world = new World();
		world.Run("hold Space 1", "wait 10");
		var cam = CameraController.Instance;
		Assert.Equal("Radio", cam.HighlightedItem.Name);
		var screen = world.Run("hold MouseX=-2 12", "wait 10", "show");
		Assert.Equal("Door", cam.HighlightedItem.Name);
		Assert.Contains("InteractHint/HintText: Leave the car", screen);
		Assert.Contains("InteractHint (alpha 1.00)", screen);
		world.Run("hold MouseX=-10 10", "wait 60");
		Assert.Null(cam.HighlightedItem);
		Assert.Contains("InteractHint (alpha 0.00)", world.Run("show"));

		world.Run("hold MouseX=-10 80");
		Assert.Equal(280f, cam.transform.eulerAngles.y, 0);
		world.Run("hold MouseY=10 80");
		Assert.Equal(280f, cam.transform.eulerAngles.x, 0);
		world.Run("hold MouseY=-10 80");
		Assert.Equal(80f, cam.transform.eulerAngles.x, 0);

		Cursor.visible = true;
		world.Run("click");
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
	}
}
