// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, Event, GUILayer) and RenderSettings: state only, nothing is drawn.
namespace UnityEngine
{
	public static class GUI
	{
		static string s_NextName = "", s_Focused = "";

		static GUI()
		{
			EngineLoop.resetting += () => { s_NextName = ""; s_Focused = ""; };
		}

		public static void SetNextControlName(string name) { s_NextName = name ?? ""; }
		public static void FocusControl(string name) { s_Focused = name ?? ""; }
		public static string GetNameOfFocusedControl() { return s_Focused; }

		// No keyboard reaches an immediate-mode field here: the text comes back as it was.
		public static string TextField(Rect position, string text, GUIStyle style)
		{
			s_NextName = "";
			return text;
		}
	}

	public sealed class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}

	public sealed class GUIStyle
	{
		public GUIStyleState onFocused { get; set; } = new GUIStyleState();
	}

	// The event OnGUI is handling; the frame loop or a test sets it.
	public sealed class Event
	{
		static Event s_Current = new Event();

		static Event()
		{
			EngineLoop.resetting += () => s_Current = new Event();
		}

		public static Event current { get { return s_Current; } set { s_Current = value ?? new Event(); } }
		public KeyCode keyCode { get; set; }
	}

	public sealed class GUILayer : Behaviour { }

	public static class RenderSettings
	{
		static RenderSettings()
		{
			EngineLoop.resetting += () => { fog = false; ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f); };
		}

		public static bool fog { get; set; }
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
}
