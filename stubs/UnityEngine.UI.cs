// Stand-in for Unity's UI controls (not rebuilt): each is a Behaviour holding the value the game
// reads or writes.
namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	/// <summary>
	/// The button's image is the Image on its own GameObject.
	/// </summary>
	public class Button : Behaviour
	{
		public Image image
		{
			get { return gameObject.GetComponent<Image>() ?? gameObject.AddComponent<Image>(); }
		}
	}

	public class Text : Behaviour
	{
		public string text = string.Empty;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class InputField : Behaviour
	{
		public string text = string.Empty;
	}

	public class Slider : Behaviour
	{
		public float value;
	}
}
