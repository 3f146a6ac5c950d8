// What the example prints for show: the screen's texts, and what the world holds that the jobs change.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Zink;

public static class Show
{
	static string V(Vector3 v) => v.ToString();
	static object Get(object target, string field) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(target);

	static string Path(Transform t) => t.parent == null || t.parent.parent == null ? t.name : Path(t.parent) + "/" + t.name;

	static IEnumerable<Transform> Walk(Transform t) => new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Walk(t.GetChild(i))));

	public static void Print(TextWriter o, Host host)
	{
		var ui = GameUIManager.Instance;
		o.WriteLine($"== frame {Time.frameCount} ({Time.time:F2} s), state {ui.CurrentState}, money ${ui.Money}, cursor {(Cursor.visible ? "visible" : "locked")}");
		o.WriteLine("-- screen");
		foreach (var t in Walk(ui.transform).Where(t => t.gameObject.activeInHierarchy))
		{
			var group = t.GetComponent<CanvasGroup>();
			if (group != null) o.WriteLine($"  {t.name} (alpha {group.alpha:F2})");
			var text = t.GetComponent<Text>();
			var hidden = t.GetComponentInParent<CanvasGroup>() is CanvasGroup g && g.alpha <= 0;
			if (text != null && text.text != "" && !hidden)
				o.WriteLine($"  {Path(t)}: {text.text}" + (text.color.r == 1 && text.color.g == 1 && text.color.b == 1 ? "" : " " + text.color));
		}
		if (ui.CurrentState == GameUIManager.State.TruckStop && Get(Get(ui, "_truckStopMenu"), "<InteractedTruckStop>k__BackingField") is TruckStop stop)
			o.WriteLine("  stock: " + string.Join(", ", stop.AvailableItems.Select(p => $"{p.ItemData.Name} x{p.Quantity}")) + $"; stop money ${stop.Money}");
		if (ui.InventoryItems.Count > 0)
			o.WriteLine("  inventory: " + string.Join(", ", ui.InventoryItems.Select(p => $"{p.ItemData.Name} x{p.Quantity}")));

		var car = Object.FindObjectOfType<PlayerCar>();
		if (car != null)
		{
			var rb = car.GetComponent<Rigidbody>();
			o.WriteLine($"-- car at {V(car.transform.position)}, speed {rb.velocity.magnitude:F2}, heading {car.transform.eulerAngles.y:F1}, steering {car.Steering:F2}, "
				+ $"engine {(car.EngineOn ? "on" : "off")}, grounded {car.IsGrounded}, revs {car.NormalizedRevs:F2}");
			foreach (var axle in car.axleInfos)
				foreach (var w in new[] { axle.leftWheel, axle.rightWheel })
					o.WriteLine($"  {w.name}: motor {w.motorTorque:F1}, brake {w.brakeTorque:F2}, steer {w.steerAngle:F2}, side stiffness {w.sidewaysFriction.stiffness:F2}");
			o.WriteLine("  parts: " + string.Join(", ", car.AllRepairEntities.Select(p => $"{p.Name} {p.health:F0}")));
			var dust = car.GetComponentsInChildren<MovementEffects>().FirstOrDefault();
			if (dust != null) o.WriteLine($"  dust puffs {dust.dustPuffPar.EmitCount}, trail {(dust.dustTrailPar.emission.enabled ? "on" : "off")}, explosion played {((ParticleSystem)Get(car, "_Explosion")).PlayCount}");
		}

		o.WriteLine("-- world");
		var spawner = Object.FindObjectOfType<DesertPathSpawner>();
		if (spawner != null)
			foreach (var terrain in spawner.GetComponentsInChildren<Terrain>())
			{
				var kids = Enumerable.Range(0, terrain.transform.childCount).Select(i => terrain.transform.GetChild(i)).ToArray();
				var stops = kids.Where(k => k.GetComponent<TruckStop>() != null).Select(k => V(k.position));
				o.WriteLine($"  chunk z {terrain.transform.position.z:F0}: back {(terrain.bottomNeighbor != null ? terrain.bottomNeighbor.transform.position.z.ToString() : "-")}, ahead {(terrain.topNeighbor != null ? terrain.topNeighbor.transform.position.z.ToString() : "-")}, "
					+ $"gas stops {string.Join(" ", stops)}, landmarks {kids.Count(k => k.GetComponentsInChildren<FlatSpot>().Length > 0)}, rocks {kids.Count(k => k.name.StartsWith("Rock"))}, heights {(terrain.terrainData.GetHeights(0, 0, 1, 1)[0, 0] > 0 ? "set" : "flat")}, splat map {(terrain.terrainData.GetAlphamaps(0, 0, 1, 1) != null ? "set" : "none")}");
			}
		var storm = Object.FindObjectOfType<DustStorm>();
		if (storm != null) o.WriteLine($"  storm z {storm.transform.position.z:F1}");
		var player = Object.FindObjectsOfType<Player>().FirstOrDefault();
		if (player != null)
		{
			var handle = (ZHandle)Get(player, "breathingHandle");
			player.screenEffects.profile.TryGetSettings(out Vignette vignette);
			o.WriteLine($"  on foot at {V(player.transform.position)}, grounded {player.grounded}, safe zone {player.inSafeZone}, heat {(float)Get(player, "heatDeathTimer"):F2} s, "
				+ $"vignette {vignette.opacity.value:F2}, breathing {handle.Volume:F2}, looking at {player.HighlightedItem?.Name ?? "-"}");
		}
		var cam = CameraController.Instance;
		if (cam != null) o.WriteLine($"  camera looks {V(cam.transform.forward)}, highlighted {(cam.HighlightedItem != null && cam.isActiveAndEnabled ? cam.HighlightedItem.Name : "-")}");

		o.WriteLine("-- voices");
		foreach (var c in Object.FindObjectsOfType<ZSourceController>().Where(c => c.Source.isPlaying))
			o.WriteLine($"  {(Get(c.InternalSource, "AudioObject") as Object)?.name}: clip {c.Source.clip?.name}, volume {c.Source.volume:F2}, pitch {c.Source.pitch:F2}, parent {c.transform.parent?.name}, time {c.Source.time:F2}");

		o.WriteLine("-- look");
		var sheet = host.Context.command.LastSheet;
		if (sheet != null)
			o.WriteLine($"  {sheet.shader.name}: " + string.Join(", ", sheet.properties.Values.Select(p => $"{p.Key} {p.Value}")));
		o.WriteLine($"  blit {host.Context.command.LastSource} -> {host.Context.command.LastDestination}, pass {host.Context.command.LastPass}");
		o.WriteLine($"  _MatrixHClipToWorld {Shader.GetGlobalMatrix("_MatrixHClipToWorld")}");
		var pass = Object.FindObjectsOfType<CameraPassThrough>().FirstOrDefault();
		if (pass != null) o.WriteLine($"  camera depth mode {pass.cam.depthTextureMode}");
		var spinner = Object.FindObjectOfType<Spinner>();
		if (spinner != null) o.WriteLine($"  spinner angle {spinner.transform.localEulerAngles.y:F1}");
	}
}
