/*
 * Lazy singleton bridge to an Android speech-recognition plugin. The first read of Instance
 * creates a persistent GameObject, gets the plugin's Java instance and registers the object's
 * name. The plugin then calls the public On* methods, which re-raise each notification as a
 * UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class PocketSphinx : MonoBehaviour
{
	public bool isRecognizing = false;

	[Serializable]
	public class OnSetupEvent : UnityEvent { }

	[Serializable]
	public class OnBeginningOfSpeechEvent : UnityEvent { }

	[Serializable]
	public class OnEndOfSpeechEvent : UnityEvent { }

	[Serializable]
	public class OnPartialResultEvent : UnityEvent<String> { }

	[Serializable]
	public class OnResultEvent : UnityEvent<String> { }

	[Serializable]
	public class OnErrorEvent : UnityEvent { }

	[Serializable]
	public class OnTimeoutEvent : UnityEvent { }

	public OnSetupEvent onSetup = new OnSetupEvent();
	public OnBeginningOfSpeechEvent onBeginningOfSpeech = new OnBeginningOfSpeechEvent();
	public OnEndOfSpeechEvent onEndOfSpeech = new OnEndOfSpeechEvent();
	public OnPartialResultEvent onPartialResult = new OnPartialResultEvent();
	public OnResultEvent onResult = new OnResultEvent();
	public OnErrorEvent onError = new OnErrorEvent();
	public OnTimeoutEvent onTimeout = new OnTimeoutEvent();

	private static PocketSphinx instance;

	/// <summary>
	/// Static and assigned only inside Instance, so Setup, StartListening, Stop and Cancel need
	/// Instance to have been read first.
	/// </summary>
	private static AndroidJavaObject bridge = null;

	private void sphinx_runRecognizerSetup(String lmDir)
	{
		bridge.Call("runRecognizerSetup", lmDir);
	}

	private void sphinx_startListening()
	{
		bridge.Call("startListening");
	}

	private void sphinx_stop()
	{
		bridge.Call("stop");
	}

	private void sphinx_cancel()
	{
		bridge.Call("cancel");
	}

	public static PocketSphinx Instance
	{
		get
		{
			// Unity's object test also treats a destroyed instance as missing, so a fresh
			// GameObject is created and registered again.
			if (!instance)
			{
				GameObject obj = new GameObject("PocketSphinxObject");
				instance = obj.AddComponent<PocketSphinx>();
				DontDestroyOnLoad(obj);
				AndroidJavaClass jc = new AndroidJavaClass("com.ralsaro.unity.pocketsphinx_plugin.PocketSphinxPlugin");
				bridge = jc.CallStatic<AndroidJavaObject>("getInstance");
				bridge.Call("registerUnity", obj.name);
			}
			return instance;
		}
	}
	public void Setup(string lmDir)
	{
		sphinx_runRecognizerSetup(lmDir);
	}



	public void StartListening()
	{
		// Set before the Java call and changed only by Stop and Cancel; no plugin callback clears
		// it, so it stays true after OnResult or OnTimeout.
		isRecognizing = true;
		sphinx_startListening();
	}

	public void Stop()
	{
		isRecognizing = false;
		sphinx_stop();
	}

	public void Cancel()
	{
		isRecognizing = false;
		sphinx_cancel();
	}

	public void OnBeginningOfSpeech()
	{
		if (onBeginningOfSpeech != null)
		{
			onBeginningOfSpeech.Invoke();
		}
	}

	public void OnEndOfSpeech()
	{
		if (onEndOfSpeech != null)
		{
			onEndOfSpeech.Invoke();
		}
	}

	public void OnPartialResult(string hypothesis)
	{
		if (onPartialResult != null)
		{
			onPartialResult.Invoke(hypothesis);
		}
	}

	public void OnResult(string hypothesis)
	{
		if (onResult != null)
		{
			onResult.Invoke(hypothesis);
		}
	}

	public void OnError()
	{
		if (onError != null)
		{
			onError.Invoke();
		}
	}

	public void OnTimeout()
	{
		if (onTimeout != null)
		{
			onTimeout.Invoke();
		}
	}

	public void OnSetup()
	{
		Debug.Log("OnSetup");
		if (onSetup != null)
		{
			onSetup.Invoke();
		}
	}
}
