// Stand-in for the Unity engine's UI (namespace UnityEngine.UI): not Unity, the plain components
// that the game's scripts use, holding their values; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color;
		public bool raycastTarget = true;
		public float fillAmount = 1f;
	}

	public class Selectable : Behaviour { }

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Slider : Selectable
	{
		public float value;
	}
}
