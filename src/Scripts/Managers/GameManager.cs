using UnityEngine;

// Scene 0's object: the game's start, and what the code asks about the device (its UI size class, the asset quality to use).
public class GameManager : MonoBehaviour
{
	public enum GameQualitySetting
	{
		Performance,
		Quality
	}

	public enum deviceID
	{
		Mobile,
		iPhoneOriginal,
		iPhone4,
		iPhone4S,
		UI_TYPE_IPAD,
		UI_TYPE_TABLET
	}

	// Screens whose shorter side has this many pixels get the tablet UI.
	const int TABLET_MIN_SIDE = 768;

	// The start: what scene 0 holds for the menus (the main camera, the UI manager with its cameras, the loading view, the plugin, audio and special-event managers),
	// then the main menu.
	void Awake()
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
		new GameObject("UI", typeof(UI));
		new GameObject("LoadingView", typeof(LoadingView));
		new GameObject("PluginManager", typeof(PluginManager));
		new GameObject("AudioManager", typeof(AudioManager));
		new GameObject("MusicPlayer", typeof(MusicPlayer));
		SpecialEventManager.Instance.eventURL = StringManager.Get("EVENT_URL");
	}

	void Start()
	{
		MainMenuState.PushMe(null);
	}

	// A bundle or scene name in the variant for this device: "name_low" on a low-end one.
	public static string GetAssetName(string name)
	{
		return UseLowEndAssets() ? name + "_low" : name;
	}

	public static bool UseLowEndAssets()
	{
		return GetDeviceUIIdentifierWithIPhone4() == deviceID.iPhoneOriginal;
	}

	public static GameQualitySetting GetGameQualitySetting()
	{
		return UseLowEndAssets() ? GameQualitySetting.Performance : GameQualitySetting.Quality;
	}

	// Mobile for a phone, UI_TYPE_IPAD or UI_TYPE_TABLET (Android) for a tablet-sized screen.
	public static deviceID GetDeviceUIIdentifier()
	{
		if (Mathf.Min(Screen.width, Screen.height) >= TABLET_MIN_SIDE)
		{
			return Application.platform == RuntimePlatform.Android ? deviceID.UI_TYPE_TABLET : deviceID.UI_TYPE_IPAD;
		}
		return deviceID.Mobile;
	}

	// As GetDeviceUIIdentifier, with a phone other than Android's told by its screen: the original iPhone (480x320), the iPhone 4 (960x640) or a taller one.
	public static deviceID GetDeviceUIIdentifierWithIPhone4()
	{
		deviceID id = GetDeviceUIIdentifier();
		if (id != deviceID.Mobile || Application.platform == RuntimePlatform.Android)
		{
			return id;
		}
		int longSide = Mathf.Max(Screen.width, Screen.height);
		if (longSide <= 480)
		{
			return deviceID.iPhoneOriginal;
		}
		return longSide < 1136 ? deviceID.iPhone4 : deviceID.iPhone4S;
	}
}
