// The host's part: loads the main scene, turns typed commands into input, frames and events, and
// prints what the screen shows and what the world holds.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zink;
using Object = UnityEngine.Object;

public class Host
{
	readonly TextWriter _out;
	/// <summary>The post-processing stack's part: the fog effect's renderer and its context.</summary>
	public readonly HueShiftRenderer Fog = new HueShiftRenderer();
	public readonly PostProcessRenderContext Context = new PostProcessRenderContext();

	public Host(TextWriter output)
	{
		_out = output;
		Scenes.Register();
		SceneManager.LoadScene(Scenes.Main);
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	public void Frames(int count)
	{
		for (int i = 0; i < count && !StandIn.QuitRequested; i++)
		{
			foreach (var group in Scenes.LayoutGroups.Where(g => g != null))
			{
				int row = 0;
				foreach (var child in Enumerable.Range(0, group.childCount).Select(group.GetChild).Where(c => c.gameObject.activeSelf))
					child.localPosition = new Vector3(0, -35 * row++, 0);
			}
			StandIn.Frame();
			var hueShift = Object.FindObjectsOfType<PostProcessVolume>().Select(v => v.profile.settings.OfType<HueShift>().FirstOrDefault()).FirstOrDefault(s => s != null);
			if (hueShift != null) { Fog.settings = hueShift; Fog.Render(Context); }
		}
	}

	static bool Over(Transform t)
	{
		var rect = (RectTransform)t;
		return rect.rect.Contains(rect.InverseTransformPoint(Input.mousePosition));
	}

	static ListItem[] Rows => Object.FindObjectsOfType<ListItem>().OrderBy(r => r.transform.localPosition.y * -1).ToArray();

	/// <summary>Runs one command; false once the game has quit.</summary>
	public bool Run(string line)
	{
		var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		var args = words.Skip(1).ToArray();
		switch (words[0])
		{
			case "hold":
				bool counted = int.TryParse(args.LastOrDefault(), out var frames);
				var inputs = counted ? args.Take(args.Length - 1).ToArray() : args;
				foreach (var input in inputs) Press(input, true);
				Frames(counted ? frames : 1);
				foreach (var input in inputs) Press(input, false);
				break;
			case "wait": Frames(args.Length > 0 ? int.Parse(args[0]) : 1); break;
			case "point": Input.mousePosition = new Vector3(F(args[0]), F(args[1]), 0); break;
			case "row":
				var rows = Rows;
				int index = int.Parse(args[0]) - 1;
				if (index >= 0 && index < rows.Length) Input.mousePosition = rows[index].transform.position;
				else _out.WriteLine("no row " + args[0]);
				break;
			case "click":
				Input.Hold("mouse:0", true);
				var row = Rows.FirstOrDefault(r => Over(r.transform));
				if (row != null) row.OnButtonClick();
				else Scenes.Buttons.FirstOrDefault(b => b.Key != null && b.Key.gameObject.activeInHierarchy && Over(b.Key)).Value?.Invoke();
				Frames(1);
				Input.Hold("mouse:0", false);
				break;
			case "hit":
				var car = Object.FindObjectOfType<PlayerCar>();
				var local = args.Length >= 4 ? new Vector3(F(args[1]), F(args[2]), F(args[3])) : Vector3.zero;
				car.SendMessage("OnCollisionEnter", new Collision(car.transform.forward * -F(args[0]), car.transform.TransformPoint(local)));
				Frames(1);
				break;
			case "show": Show.Print(_out, this); break;
			case "quit": return false;
			default: _out.WriteLine("unknown command: " + words[0]); break;
		}
		return !StandIn.QuitRequested;
	}

	/// <summary>Name=value is an axis (MouseX for "Mouse X"), a KeyCode name a key, mouse0 the left button, anything else a virtual button.</summary>
	static void Press(string input, bool down)
	{
		var parts = input.Split('=');
		if (parts.Length == 2) Input.SetAxis(parts[0].Replace("Mouse", "Mouse "), down ? F(parts[1]) : 0);
		else if (Enum.TryParse<KeyCode>(input, out _)) Input.Hold("key:" + input, down);
		else if (input.StartsWith("mouse")) Input.Hold("mouse:" + input.Substring(5), down);
		else Input.Hold(input, down);
	}

	public static void Main()
	{
		var host = new Host(Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null && host.Run(line)) { }
	}
}
