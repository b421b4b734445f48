/// <summary>
/// The two camera boards the app can fly with.
/// </summary>
public enum HardwardType {
	JL,
	Realtek
}

/// <summary>
/// App-wide state: the board in use and the debug view switch.
/// </summary>
public class App {
	public static bool showDebugView = false;
	public static HardwardType hardware = HardwardType.JL;
	/// <summary>
	/// SSID prefix of the JL camera's Wi-Fi, as the start screen's jlWifiName.
	/// </summary>
	public static string jlWifiName = "wifi_camera";

	public static bool isJLWifi(string name) {
		return name.ToLower().StartsWith(jlWifiName);
	}
}
