using UnityEngine;
using System.Collections.Generic;


public static class exg
{
	/// <summary>
	/// Shared static state, kept for the whole run and seen by every user.
	/// </summary>
	public static int cif, delta;
	public static int bpm, acc;
	public static string path;
	public static List<string> ListOfMidiFile = new List<string> ();
}


public class staff
{
	public staff()
	{
		
	}

	/// <summary>
	/// One note record; start_time and duration are floats while _startTicks holds the start as an
	/// integer count of MIDI ticks.
	/// </summary>
	public int _startTicks{ get; set; }

	public float start_time { get; set; }
	public int note { get; set; }
	public string noteStr{ get; set; }
	public float duration { get; set; }
	public int velocity { get; set; }
	public int channel { get; set; }
}
