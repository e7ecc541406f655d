using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Puts the text for KEY into the Text on its object. The strings are read once from
/// Resources/localization.txt, one KEY=text a line.
/// </summary>
public class ClassLocalization : MonoBehaviour {
	public string KEY;
	static Dictionary<string, string> _strings;

	public void HandlerLanguage(){
		if (_strings == null) {
			_strings = new Dictionary<string, string> ();
			TextAsset _file = Resources.Load ("localization", typeof(TextAsset)) as TextAsset;
			foreach (string _line in _file.text.Split ('\n')) {
				string[] _pair = _line.Split (new char[]{ '=' }, 2);
				if (_pair.Length == 2)
					_strings [_pair [0]] = _pair [1];
			}
		}
		string _text;
		GetComponent<Text> ().text = _strings.TryGetValue (KEY, out _text) ? _text : KEY;
	}
}
