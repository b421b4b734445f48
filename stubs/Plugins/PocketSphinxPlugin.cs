// Stand-in for the PocketSphinx Java plug-in (com.ralsaro.unity.pocketsphinx_plugin.PocketSphinxPlugin,
// speech recognition on the phone), reached through AndroidJavaClass. While listening, a phrase the
// host says comes back to Unity as OnPartialResult and then OnResult.
using System.Runtime.CompilerServices;
using UnityEngine;

public class PocketSphinxPlugin
{
	static PocketSphinxPlugin instance;
	string unityObject;
	public bool listening;

	[ModuleInitializer]
	internal static void Register()
	{
		AndroidJavaObject.Register("com.ralsaro.unity.pocketsphinx_plugin.PocketSphinxPlugin", typeof(PocketSphinxPlugin));
	}

	public static PocketSphinxPlugin getInstance()
	{
		if (instance == null) instance = new PocketSphinxPlugin();
		return instance;
	}

	public void registerUnity(string gameObjectName)
	{
		unityObject = gameObjectName;
		listening = false;
	}

	public void runRecognizerSetup(string languageModel)
	{
		Debug.Log("[sphinx] setup " + languageModel);
		Engine.PostNativeMessage(unityObject, "OnSetup", "");
	}

	public void startListening() { listening = true; }
	public void stop() { listening = false; }
	public void cancel() { listening = false; }

	/// <summary>The user speaks; heard only while listening.</summary>
	public static bool Say(string phrase)
	{
		if (instance == null || !instance.listening) return false;
		Engine.PostNativeMessage(instance.unityObject, "OnPartialResult", phrase);
		Engine.PostNativeMessage(instance.unityObject, "OnResult", phrase);
		return true;
	}
}
