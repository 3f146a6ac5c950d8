// Starts the game afresh through the example's host, one test at a time (the engine's state is static).
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zink;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class World
{
	public readonly StringWriter Output = new StringWriter();
	public readonly Host Host;

	public World()
	{
		Fresh();
		Host = new Host(Output);
	}

	/// <summary>Clears the engine and the statics that Zink keeps across managers.</summary>
	public static void Fresh()
	{
		StandIn.Reset();
		typeof(ZManager).GetField("_pool", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		ZPoolManager.Instance = null;
	}

	/// <summary>Runs the commands and returns what they printed.</summary>
	public string Run(params string[] lines)
	{
		Output.GetStringBuilder().Clear();
		foreach (var line in lines) Host.Run(line);
		Assert.Empty(StandIn.Errors);
		return Output.ToString();
	}

	/// <summary>Reads a private field, as the inspector shows it.</summary>
	public static T Field<T>(object target, string name)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
			if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is FieldInfo f) return (T)f.GetValue(target);
		return default;
	}

	public GameUIManager UI => GameUIManager.Instance;
	public PlayerCar Car => Object.FindObjectOfType<PlayerCar>();
}
