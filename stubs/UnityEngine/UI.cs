// Stand-in for Unity's UI components (not the engine): their state only, as nothing is drawn.
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
	}

	public class Text : Graphic
	{
		string content = string.Empty;
		// As in Unity, null is kept as empty text.
		public string text { get { return content; } set { content = value ?? string.Empty; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : Graphic { }

	public class Toggle : Behaviour
	{
		public bool isOn { get; set; }
	}

	public class Scrollbar : Behaviour
	{
		public float value { get; set; }
	}
}
