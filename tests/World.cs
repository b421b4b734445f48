using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the app on the stand-ins, as a new process would be: its own settings folder
/// and storage, the app's static state cleared, and the start screen loaded by the host.
/// </summary>
public sealed class World : IDisposable
{
	public readonly Host host;
	public readonly string folder;

	public World(string ssid = "wifi_camera_1", string lang = "en", string keepFolder = null)
	{
		folder = keepFolder ?? Path.Combine(Path.GetTempPath(), "wifidrone-test-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = Path.Combine(folder, "data");
		NativeHelper.storageDirectory = Path.Combine(folder, "storage");
		foreach (Type t in new[] { typeof(NotificationCenter), typeof(FYDUIState) })
			t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		JLRemoteDevice.isVerified = false;
		host = new Host(ssid, lang, s => { });
	}

	public void Frames(int count) { for (int i = 0; i < count; i++) host.Frame(); }

	public static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

	public static string Text(string name) { return Get<UnityEngine.UI.Text>(name).text; }

	public void Dispose()
	{
		host.Dispose();
		Engine.Reset();
	}
}
