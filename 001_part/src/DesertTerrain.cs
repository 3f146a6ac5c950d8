using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class DesertTerrain : MonoBehaviour
{
	Terrain _terrain;

	public GameObject[] Rocks;
	public GameObject[] FeatureRocks;
	public GameObject[] JankLandmarks;

	[System.Serializable]
	public class SandGenerator
	{
		//How big individual dunes are
		public float[] size = new float[3] {100, 40, 10};
		//Gaps between dunes, if any
		public float[] gap = new float[3] {50, 0, 0};
		//Shift dunes along the x-axis, so they don't line up nicely
		public float[] shift = new float[3] {200, 700, 260};
		//Height of a perfect dune where y == 1
		public float[] duneHeight = new float[3] {0.02f, 0.007f, 0.0015f};
		//Increase this to enlarge the bends in the dune lines
		//Decrease it to flatten them towards linearity
		public float[] xAmt = new float[3] {-0.6f, -0.2f, -0.4f};
		//below values modify noise values for position
		public float[] xPerlinScale = new float[]{ 17.0f, 14.3f, 31.1f };
		public float[] yPerlinScale = new float[]{ 27f, 18.5f, 39.77f };
		public float[] perlinAmt = new float[]{ 15f, 30f, 15f };


		/// <summary>
		/// Returns a 0-1 heightmap value at world x/y (y is world z): the highest of three dune
		/// layers, plus a bump that shrinks as the layers spread apart, plus a constant 0.05 floor.
		/// </summary>
		public float SandHeight(float x, float y)
		{
			// Slow noise that picks how much of dune layers 0 and 1 show; its sine remap pushes
			// values toward 0 and 1 so one layer dominates each region.
			float timeDune = Mathf.PerlinNoise(x / 50f, y / 35f);
			//higher = more fragmented
			timeDune = Mathf.Sin((timeDune - 0.5f) * 3.14159f) / 2 + 0.5f;

			//diagnostics vector to blend between different types of dune
			Vector3 duneDiag = new Vector3(timeDune, 1f - timeDune, Mathf.PerlinNoise(x / 13f, y / 25f));

			//output dune height
			float outputHeight;
			//temp value for each type of dune
			float perlin1, t;

			// Crest position of each layer's profile within its period; SandProfile rises up to
			// this point and falls after it, so values near 1 give a steep lee face.
			float[] borders = new float[3] {0.78f, 0.45f, 0.85f};

			float sandMult;

			float lowestDune = float.MaxValue, highestDune = float.MinValue;

			for (int i = 0; i < borders.Length; i++)
			{
				perlin1 = Mathf.PerlinNoise(x / xPerlinScale[i], y / yPerlinScale[i]) * perlinAmt[i];

				// Phase along the dune period: the skewed, noise-bent coordinate is wrapped by
				// size+gap into 0-1 (negative ones too) and rescaled by size, so the gap part goes
				// past 1 and clamps to flat.
				// E.g. size 100, gap 50, raw 130 gives 130/150*150/100 = 1.3, clamped to 1.
				t = Mathf.Clamp01(Mathf.Repeat((y + x * xAmt[i] + shift [i] + perlin1) / (size [i] + gap [i]), 1f) * (size[i] + gap[i]) / size [i]);

				sandMult = SandProfile (t, borders [i]) * duneHeight [i] * duneDiag[i];
				
				if (sandMult < lowestDune)
					lowestDune = sandMult;
				if (sandMult > highestDune)
					highestDune = sandMult;
			}

			// When the tallest and lowest layers are equal this adds 0.01; a wider spread divides
			// it down, so overlapping layers don't add.
			outputHeight = highestDune + 0.01f / (highestDune - lowestDune + 1f);

			return outputHeight + 0.05f;
		}

		/// <summary>
		/// Smooth 0-1-0 cosine hump over x in [0,1) that peaks at xm. The +1000 keeps the modulo
		/// positive for inputs down to -1000.
		/// </summary>
		public float SandProfile(float x, float xm)
		{
			x = (x + 1000f) % 1f;
			var left = x <= xm ? 0 : 1;
			// Left of xm: left=0, giving 0.5*(1-cos(pi*x/xm)), 0 to 1. Right of xm: left=1, giving
			// 1-cos(pi*(x-1)/(2*(xm-1))), 1 back to 0 at x=1.
			return (left + 1f) / 2 * (1f - Mathf.Cos (Mathf.PI * (x - left) / (left + 1f) / (xm - left)));
		}
	}

	public AnimationCurve ValleyWalls = new AnimationCurve(
		new Keyframe(0f, 1f), new Keyframe(0.5f, 0f), new Keyframe(1f, 1f));

	public AnimationCurve RoadCurve = new AnimationCurve(
		new Keyframe(0f, 0f), new Keyframe(0.5f, 0.3f), new Keyframe(1f, 0f));

	/// <summary>
	/// Area pinned to a fixed height: full flattening inside radius, easing back to the generated
	/// height by 2*radius.
	/// </summary>
	private class FlatSpot
	{
		public Vector3 position;
		public Vector2 flatPos;
		public float radius;
		/// <summary>
		/// Height in 0-1 heightmap units, not world units.
		/// </summary>
		public float fixedHeight;
	}

	[SerializeField] private SandGenerator _sandGenerator = new SandGenerator();

	[SerializeField] int _gasStopCount = 5;
	[SerializeField] int _jankLandmarkCount = 5;
	[SerializeField] private float _averageSmooth = 0.05f;

	[ContextMenu("TestRun")]
	void Start()
	{
		_terrain = GetComponent<Terrain>();
		// Generate2 reseeds Random with a fixed value, so placement repeats on every run; the seed
		// is put back to a time value at the end.
		_doDumbDestroy = false;
		Generate2();
	}

	void OnValidate()
	{
	}

	[UnityEngine.Serialization.FormerlySerializedAs("TruckStop")]
	public GameObject GasStop;
	[SerializeField]
	public bool DuplicateTerrain;

	private bool _doDumbDestroy;

	[ContextMenu("Generate")]
	protected void Generate2()
	{
		Random.InitState(123256);

		_terrain = GetComponent<Terrain>();

		//destroy all the rocks
		int numChildren = transform.childCount;
		for (int i = numChildren - 1; i >=0; i--)
		{
			// Deletes every child, not only rocks, since stops and landmarks are parented here
			// too; iterating backwards keeps the indices valid while deleting.
			DestroyImmediate (transform.GetChild (i).gameObject);
		}

		// The name check stops a clone from being cloned again on each run; the collider has to be
		// pointed at the copy or it keeps the old shape.
		if (DuplicateTerrain && !_terrain.terrainData.name.Contains ("(Clone)")) {
			//create a duplicate so the terrain data isn't saved every time
			_terrain.terrainData = Instantiate(_terrain.terrainData);
			GetComponent<TerrainCollider> ().terrainData = _terrain.terrainData;
		}

		var terrainData = _terrain.terrainData;

		// Both sides use heightmapResolution because Unity heightmaps are square.
		var terrainWidth = terrainData.heightmapResolution;
		var terrainHeight = terrainData.heightmapResolution;

		var heightMap = new float[terrainWidth, terrainHeight];

		var mapWidth = terrainData.alphamapWidth;
		var mapHeight = terrainData.alphamapHeight;

		// Three layers: 0 sand with rock patches, 1 plain sand, 2 rock wherever the ground is
		// raised above the dunes.
		float[,,] splatMap = new float[mapWidth, mapHeight, 3];

		var dankheft = 0;
		var nextDankheft = 0;
		var blankheft = 0;
		var rockcount = 0;

		//make the jank and the original places to visit
		//do it now so we know how to hide the splat around it
		var flatspots = new List<FlatSpot>();

		for (int i = 0; i < _gasStopCount; i++)
		{
			Vector3 pos = new Vector3 ();
			//z position is going to be the constant step of the road this kind of locks us into a straight line
			pos.z = (i + 0.5f) * terrainData.size.z / _gasStopCount + transform.position.z;
			//road middle, center of the thing
			pos.x = RoadCurve.Evaluate (pos.z) + terrainData.size.x / 2f + transform.position.x;
			
			var playHeight = _sandGenerator.SandHeight(pos.x, pos.z);

			// SandHeight is 0-1, so it is scaled by terrain height and offset by the terrain's
			// world y.
			pos.y = playHeight * terrainData.size.y + transform.position.y + 0.05f;
			
			var ff = new FlatSpot()
				{
					radius = 20,
					position = pos,
					fixedHeight = playHeight,
					flatPos = new Vector2(pos.x, pos.z)
				};

			// Needs a GasStop assigned; each stop's flat spot uses its own dune height so the
			// ground settles to the stop.
			var stop = Instantiate (GasStop, ff.position, Quaternion.Euler(0f, Random.Range(0, 360f), 0f));

			//hide em
			stop.transform.parent = transform;
			// DontSave keeps generated objects out of the scene file; they are rebuilt each run.
			stop.hideFlags = HideFlags.DontSave;

			flatspots.Add (ff);
		}

		for (int i = 0; i < _jankLandmarkCount; i++)
		{
			var pos = new Vector3 ();
			pos.z = (i + 0.5f) * terrainData.size.z / _jankLandmarkCount + transform.position.z;
			//road middle, center of the thing
			pos.x = RoadCurve.Evaluate (pos.z) + terrainData.size.x / 2f + transform.position.x + Random.Range(-150, 150);

			var playHeight = _sandGenerator.SandHeight(pos.x, pos.z);

			pos.y = playHeight * terrainData.size.y + transform.position.y + 0.05f;

			// JankLandmarks needs at least one entry, or Random.Range(0, 0) returns 0 and the
			// indexing throws.
			var stop = Instantiate (JankLandmarks[Random.Range(0, JankLandmarks.Length)], pos, Quaternion.Euler(0f, Random.Range(0, 360f), 0f));

			//hide em
			stop.transform.parent = transform;
			stop.hideFlags = HideFlags.DontSave;

			// Landmarks set their own flat areas through FlatSpot components in their children, at
			// those children's world heights.
			var sfs = stop.GetComponentsInChildren<global::FlatSpot>();

			foreach (var sf in sfs)
			{
				var ppos = sf.transform.position;

				//convert back to 0 - 1
				var hg = (ppos.y - transform.position.y) / terrainData.size.y;

				//store them properly 
				var ffs = new FlatSpot()
				{
					radius = sf.Radius,
					position = ppos,
					fixedHeight = hg,
					flatPos = new Vector2(ppos.x, ppos.z)
				};

				flatspots.Add(ffs);
			}
		}

		//Let's calculate splatmaps here too, whatever
		for (int x = 0; x < terrainWidth; x++)
		{
			var progress = (float)x / (float)(terrainWidth - 1) * terrainData.size.x;
			blankheft = 0;

			dankheft = nextDankheft;
			// Maps heightmap column x to a band of alphamap rows [dankheft, nextDankheft), so
			// alphamap resolution may differ from heightmap resolution.
			nextDankheft = Mathf.RoundToInt ((x + 1) * mapHeight / (float)terrainWidth);

			for (int y = 0; y < terrainHeight; y++)
			{
				// Sample position in world space, so noise and flat spots line up with the placed
				// objects whatever the terrain's position.
				Vector3 pPos = transform.TransformPoint (progress, 0f, (float)y / (float)(terrainHeight - 1) * terrainData.size.z);

				var flatPos = new Vector2(pPos.x, pPos.z);

				var noiseHeight = _sandGenerator.SandHeight(flatPos.x, flatPos.y);
				float spiralPosition = flatPos.x;

				//shift the center of the road along the curve
				spiralPosition -= RoadCurve.Evaluate (flatPos.y);

				//get value from curve
				float valleyWalls = (ValleyWalls.Evaluate (spiralPosition));
				//make the water flow clear near the start of the map
				valleyWalls = Mathf.Max (valleyWalls, Mathf.Clamp01 ((120 - flatPos.y) / 100f));
				
				//Semi-randomize the valley walls closer to the road
				valleyWalls += noiseHeight * (valleyWalls) * 5f;
				
				//reduce the center by some amount
				valleyWalls -= Mathf.PerlinNoise (flatPos.x / 123f, flatPos.y / 70f);
				
				//produce some other small undulations in the valley walls
				valleyWalls -= Mathf.PerlinNoise (flatPos.x / 15f, flatPos.y / 7f) * 0.05f;
				
				//scale the valley down cuz its not supposed to be wild
				valleyWalls *= 0.2f;
				
				//means we're in the water
				var TODPNHKSNSW = valleyWalls > noiseHeight;
				
				//reduce by an amount that's closer to the sand towards
				// (should reduce the drastic differences on the dunes as well)
				var rockier = (noiseHeight + valleyWalls) / 2f + _averageSmooth;

				//determine which is higher
				var heftier = Mathf.Max (noiseHeight, valleyWalls);

				var isFlatspot = false;

				foreach (var a in flatspots)
				{
					var dif = a.flatPos - flatPos;
					// Affects samples up to twice the radius: splay is -1 at the centre, 0 at
					// radius and 1 at 2*radius. Lerp clamps its t, so the area inside the radius
					// fully takes fixedHeight.
					if (dif.sqrMagnitude < a.radius * a.radius * 4f)
					{
						//if we're within the flatspot radius, flatten us out!
						dif = (a.flatPos - flatPos);
						var splay = dif.magnitude / a.radius - 1f;

						//reduce the flatness near the bottom / top
						splay *= Mathf.Clamp01(Mathf.Min(y, terrainHeight - y) / 10f);
						// Later spots overwrite earlier ones where they overlap.
						heftier = Mathf.Lerp (a.fixedHeight, heftier, splay);
						isFlatspot = true;
					}
				}

				var isRockier = false;
				
				// Applied after flattening, so rock ground can still rise through a flat spot.
				if (rockier > heftier)
				{
					heftier = rockier;
					isRockier = true;
				}

				if (!isFlatspot)
				{
					//low chance to roll a rock
					//scale both values based on sandness
					var hh = 0.01f;
					// Rock chance grows with distance along the road: 0.0002 at the start, 0.0082
					// from 5000 units on.
					var hm = 0.0002f + 0.008f * Mathf.Clamp01(flatPos.y / 5000f);

					if (TODPNHKSNSW)
						hm = 0.01f;

					var isRock = Random.value < (isRockier ? hh : hm) && Rocks != null && Rocks.Length > 0;
					// FeatureRocks must not be null; an empty array gives zero chance.
					var isFeature = !isRockier && Random.value < 0.00001f * FeatureRocks.Length && !TODPNHKSNSW;

					//place a rock
					if (isRock || isFeature)
					{
						rockcount++;

						var roams = isFeature ? FeatureRocks : Rocks;

						var rock = roams[Random.Range(0, roams.Length)];

						var rHeight = transform.position.y + heftier * terrainData.size.y;

						var rr = Instantiate(rock, new Vector3(flatPos.x, rHeight, flatPos.y), rock.transform.rotation);
						rr.transform.parent = transform;
						rr.hideFlags = HideFlags.DontSave;

						if (isFeature)
						{
							rr.transform.rotation *= Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);
							rr.transform.localScale *= Random.Range(2f, 4f);
						}
						else
						{
							rr.transform.rotation *= Random.rotationUniform;
							rr.transform.localScale *= Random.Range(2f, 4f);
						}
					}
				}

				// Heightmap is indexed [row=z, column=x], which is why y comes first.
				heightMap [y, x] = heftier;

				for (var d = dankheft; d < nextDankheft && d < mapHeight; d++)
				{
					// blankheft runs over the alphamap columns covered by heightmap sample y,
					// from the start of that band again for each row d.
					for (blankheft = Mathf.FloorToInt(y * mapWidth / (float)terrainHeight); blankheft < Mathf.FloorToInt((y + 1) * mapWidth / (float)terrainHeight) && blankheft < mapWidth; blankheft++)
					{
						//give us some rock texture chance
						//larger scale
						var rockish = Mathf.Clamp01(Mathf.PerlinNoise(flatPos.x / 123f, flatPos.y / 50f) * 20f - 10f) * 0.7f;
						// Ground raised by 0.01 or more above the dunes is fully rock; the three
						// weights always sum to 1.
						var rockyness = Mathf.Clamp01((heftier - noiseHeight) * 100);

						splatMap[blankheft, d, 0] = rockish * (1f - rockyness);
						splatMap[blankheft, d, 1] = (1f - rockish) * (1f - rockyness);;
						splatMap[blankheft, d, 2] = rockyness;
					}
				}
			}
		}

		terrainData.SetHeights (0, 0, heightMap);
		terrainData.SetAlphamaps (0, 0, splatMap);

		// Puts back a time-based seed so play after generation isn't fixed by the generation seed.
		Random.InitState((int)(Time.realtimeSinceStartup * 1000f));
	}
}
