using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps static state: its tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the example does: a new scene, a second of frames.</summary>
public abstract class GameTest
{
	protected GameTest() : this(null) { }

	protected GameTest(Action beforeStart)
	{
		File.Delete("PlayerPrefs.txt");
		Launch(beforeStart);
	}

	protected static void Launch(Action beforeStart = null)
	{
		EngineHost.Load(() =>
		{
			MainScene.Build();
			if (beforeStart != null)
				beforeStart();
		});
		EngineHost.Run(1);
	}

	protected static void Do(params string[] lines)
	{
		foreach (string line in lines)
			Program.Do(line);
	}

	protected static T Get<T>(string name) { return EngineHost.Named(name).GetComponent<T>(); }
	protected static GameObject Named(string name) { return EngineHost.Named(name); }
	protected static string TextOf(string name) { return Get<Text>(name).text; }
	protected static bool Active(string name) { return Named(name).activeInHierarchy; }
	protected static bool Logged(string text) { return EngineHost.log.Any(l => l.Contains(text)); }
	protected static core_panel Panel { get { return Get<core_panel>("Canvas"); } }
	protected static core_level Spring { get { return Get<core_level>("level_spring"); } }
	protected static Vector3 UserAt { get { return Spring._user.transform.localPosition; } }
	protected static bool AlertShown { get { return Named("alert").transform.localScale.x == 1; } }

	/// <summary>Opens the first level and taps once the player stands on the path.</summary>
	protected static void PlaySpring()
	{
		Do("call _scrollRect _loadLevel", "wait 1", "tap");
	}

	/// <summary>Runs frames until the condition holds; false when it doesn't within the time.</summary>
	protected static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (int i = 0; i < seconds * 60 && !condition(); i++)
			EngineHost.Run(1 / 60f);
		return condition();
	}

	/// <summary>Misses the first turn: the player falls and the continue alert opens.</summary>
	protected static void FallAtFirstTurn()
	{
		Assert.True(RunUntil(() => AlertShown || Active("end"), 5));
	}
}
