// Stand-in for the app's Android native helper plug-in (the phone): Wi-Fi facts and storage come from
// the host; a dialog is printed, and the host's tap on its button N comes back as a native message.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class NativeHelper : MonoBehaviour
{
	[Serializable]
	public class OnClickIndexEvent : UnityEvent<int> { }

	public OnClickIndexEvent onClickIndex;

	/// <summary>The phone's Wi-Fi, as the host sets it.</summary>
	public static string wifiSSID = "";
	public static int wifiRssi = -45;
	public static int wifiSpeed = 72;
	public static string storageDirectory = Path.Combine(Path.GetTempPath(), "wifidrone-storage");
	/// <summary>The dialog on screen, or null.</summary>
	public static string dialogText;
	static string dialogOwner;

	public string GetWifiSSID() { return wifiSSID; }
	public int GetWifiRssi() { return wifiRssi; }
	public int GetWifiSpeed() { return wifiSpeed; }
	public void OpenWifiSetting() { Debug.Log("[phone] Wi-Fi settings opened"); }

	public string GetStorageDirectory()
	{
		Directory.CreateDirectory(storageDirectory);
		return storageDirectory;
	}

	public void ShowDialog(string title, string message, string button)
	{
		dialogText = title + " | " + message + " | [0] " + button;
		dialogOwner = gameObject.name;
		Debug.Log("[phone] dialog: " + dialogText);
	}

	/// <summary>The user taps the dialog's button N.</summary>
	public static void ClickDialog(int index)
	{
		if (dialogOwner == null) return;
		Engine.PostNativeMessage(dialogOwner, "OnClickIndex", index.ToString());
		dialogOwner = null;
		dialogText = null;
	}

	void OnClickIndex(string index) { onClickIndex.Invoke(int.Parse(index)); }
}
