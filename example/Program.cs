// The start: does Unity's part and no more. It loads the main scene, runs the engine stand-in's
// player loop and takes one input a line from standard input (see README), printing the log.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Run(1) plays 60 frames, so every active script has had Start and one-frame answers such as
	/// store initialization have arrived before the first show.
	/// </summary>
	public static void Main()
	{
		EngineHost.Load(MainScene.Build);
		EngineHost.Run(1);
		Do("show");
		string line;
		// Reads until standard input ends or Application.Quit sets quit. A failing line prints its
		// error and the loop goes on.
		while (!EngineHost.quit && (line = Console.ReadLine()) != null)
		{
			try
			{
				Do(line);
			}
			catch (Exception e)
			{
				// Method.Invoke wraps a called method's exception in a TargetInvocationException,
				// so the inner message is the one worth printing.
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
		// Also saves when input ends without a quit.
		PlayerPrefs.Save();
	}

	public static void Do(string line)
	{
		// Splits on spaces only. Blank lines are skipped and not echoed.
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		Console.WriteLine("> " + line);
		switch (words[0])
		{
			case "wait":
				// Seconds become whole frames: "wait 0.5" runs 30 frames.
				EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "tap":
				// Find sees only active objects, so a tap works only while the game panel is
				// shown.
				GameObject area = GameObject.Find("tap");
				if (area == null)
					Console.WriteLine("nothing to tap");
				else
					area.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData());
				break;
			case "click":
				Button button = Target(words[1]).GetComponent<Button>();
				// A disabled button, or one under an inactive parent, takes no click.
				if (button.enabled && button.gameObject.activeInHierarchy)
					button.onClick.Invoke();
				else
					Console.WriteLine(words[1] + " takes no click");
				break;
			case "call":
				foreach (Component component in Target(words[1]).GetComponents<Component>())
				{
					// Takes the first public method of that name whose parameter count equals the
					// number of words after it. Every parameter is then converted from words[3]
					// alone.
					MethodInfo method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == words[2] && m.GetParameters().Length == words.Length - 3);
					if (method != null)
					{
						method.Invoke(component, method.GetParameters().Select(p => Value(words[3], p.ParameterType)).ToArray());
						return;
					}
				}
				Console.WriteLine("no method " + words[2]);
				break;
			case "set":
				foreach (Component component in Target(words[1]).GetComponents<Component>())
				{
					// Only public instance fields count, and the first component that has one
					// wins.
					FieldInfo field = component.GetType().GetField(words[2], BindingFlags.Public | BindingFlags.Instance);
					if (field != null)
					{
						field.SetValue(component, Value(words[3], field.FieldType));
						return;
					}
				}
				Console.WriteLine("no field " + words[2]);
				break;
			case "drag":
				scroll_myNew scroll = GameObject.Find("Canvas").GetComponent<scroll_myNew>();
				scroll.StartDrag();
				// Moves the cards panel by the given x and sets y to 0, with one frame between
				// StartDrag and EndDrag.
				scroll.panel.anchoredPosition = new Vector2(scroll.panel.anchoredPosition.x + float.Parse(words[1], CultureInfo.InvariantCulture), 0);
				EngineHost.Run(1 / 60f);
				scroll.EndDrag();
				break;
			case "key":
				// The word must be a KeyCode name. GetKeyDown is true during the next frame only.
				EngineHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				EngineHost.Run(1 / 60f);
				break;
			case "focus":
				EngineHost.Focus(words[1] == "on");
				break;
			case "show":
				// Lists enabled Text components on active objects, then the active children of
				// Canvas, menu and game.
				foreach (Text text in UnityEngine.Object.FindObjectsOfType(typeof(Text)).Cast<Text>().Where(t => t.enabled))
					Console.WriteLine(text.name + ": " + text.text);
				foreach (GameObject panel in new[] { GameObject.Find("Canvas"), GameObject.Find("menu"), GameObject.Find("game") }.Where(p => p != null))
					Console.WriteLine(panel.name + ": " + string.Join(", ", panel.transform.Cast<Transform>()
						.Where(t => t.gameObject.activeSelf).Select(t => t.name + (t.localScale.x == 0 ? " (scale 0)" : ""))));
				break;
			default:
				Console.WriteLine("unknown input: " + line);
				break;
		}
	}

	static GameObject Target(string name)
	{
		// Named also finds inactive objects, unlike GameObject.Find.
		return EngineHost.Named(name) ?? throw new ArgumentException("no object " + name);
	}

	static object Value(string text, Type type)
	{
		// Invariant culture, so "0.5" parses the same on every machine.
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}
}
