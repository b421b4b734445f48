/*
 * Wraps the native JLBridge camera-device bridge as a persistent Unity singleton. Outgoing calls
 * are forwarded to JLBridge. Incoming native notifications arrive as string messages on the
 * handlers at the end, which raise the public UnityEvents. Command replies are parsed into
 * JLMessage objects: a listener registered in Awake first updates the cached SD card state,
 * recording state and device mode, then OnReceive runs any callback stored under the reply's name.
 * SD card photo and record requests branch on the cached mode, sending a mode switch first when
 * needed and finishing the request when the mode report arrives.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class JLRemoteDevice : MonoBehaviour
{
	[System.Serializable]
	public class OnReceiveEvent : UnityEvent<JLMessage> { }

	[System.Serializable]
	public class OnConnectEvent : UnityEvent { }

	[System.Serializable]
	public class OnErrorEvent : UnityEvent<string> { }

	[System.Serializable]
	public class TakePhotoEvent : UnityEvent { }

	[System.Serializable]
	public class OnRecordStartEvent : UnityEvent<string> { }

	[System.Serializable]
	public class OnRecordCompletionEvent : UnityEvent<string, bool, bool> { }

	[System.Serializable]
	public class OnRecordError : UnityEvent<int, string> { }

	[System.Serializable]
	public class OnVerifyDevice : UnityEvent<bool> { }

	[System.Serializable]
	public class OnConnectionBroken : UnityEvent { }

	public delegate void Finished(JLMessage msg);
	/// <summary>
	/// Keyed by command name. Each SD card request overwrites the entry for its command, so only
	/// the latest caller is notified, and entries are never removed after use.
	/// </summary>
	public Dictionary<string, Finished> callbacks = new Dictionary<string, Finished>();

	public OnReceiveEvent onReceive;
	public OnConnectEvent onConnect;
	public OnErrorEvent onError;
	public TakePhotoEvent onTakePhoto;
	public OnRecordCompletionEvent onRecordCompletion;
	public OnRecordStartEvent onRecordStart;
	public OnRecordError onRecordError;
	public OnVerifyDevice onVerifyDevcie;
	public OnConnectionBroken onConnectionBroken;

	public string saveFolder = "Record";
	public int frameRate = 25;
	public int videoWidth = 640;
	public int videoHeight = 480;
	public bool isConnected = false;
	public bool allowVerifyDevice = false;
	/// <summary>
	/// Set when a capture command is sent and cleared when the take-photo reply arrives; while set,
	/// SDCardTakePhoto ignores new requests.
	/// </summary>
	public bool sdCardTakingPhoto = false;
	public int intervalTime = 86400;

	/// <summary>
	/// Pending flags for requests that had to switch the device mode first; the mode-report handler
	/// in Awake consumes them.
	/// </summary>
	private bool wantToTakePhotoInSDCard = false;
	private bool wantToRecordInSDCard = false;

	public int hearttime = 5;
	public int hearttimeTimeout = 60;
	/// <summary>
	/// These start at the error, null and failure constants until the status replies requested on
	/// connect overwrite them.
	/// </summary>
	public string sdCardState = JLCommon.ARGS_SDCARD_ERROR;
	public string sdCardRecordState = JLCommon.ARGS_NULL;
	public string deviceMode = JLCommon.ARGS_DEVICE_MODE_FAILURE;



	private static JLRemoteDevice instance = null;
	/// <summary>
	/// Static challenge bytes, refilled by every VerifyDevice call and compared element by element
	/// with the device's reply.
	/// </summary>
	private static byte[] verifyData = new byte[10];
	/// <summary>
	/// Static, so it is shared by every instance; once true, VerifyDevice skips the exchange and
	/// just reports the stored result.
	/// </summary>
	public static bool isVerified = false;
	private static readonly byte key1 = 0x13;
	private static readonly byte key2 = 0x51;
	/// <summary>
	/// Handle to the retry coroutine started on connect, stopped as soon as a verify reply arrives.
	/// </summary>
	private Coroutine waitForVerifyCoroutine;

	public void Awake()
	{
		// Only the first instance survives; a later copy destroys its own GameObject before
		// touching the bridge or adding listeners.
		if (instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		Debug.Log("JLBridge Init");
		JLBridge.Init(this.gameObject.name);
		JLBridge.SetHeartTime(hearttime, hearttimeTimeout);
		instance = this;
		GameObject.DontDestroyOnLoad(gameObject);
		// This listener runs before the per-command callback in OnReceive, so callbacks already
		// see the updated cached state.
		onReceive.AddListener(delegate (JLMessage msg)
		{
			if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE))
			{
				if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ERROR))
				{
					Debug.Log("SD卡错误");
				}
				else if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_OFFLINE))
				{
					Debug.Log("SD卡不在线");
				}
				else if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE))
				{
					Debug.Log("SD卡在线");
				}
				// The state is stored whatever its value, including values none of the three
				// branches above matched.
				sdCardState = msg.args[0];
			}
			else if (msg.name.Equals(JLCommon.CMD_GET_RECORDING_STATUS))
			{
				sdCardRecordState = msg.args[0];
			}
			else if (msg.name.Equals(JLCommon.CMD_TAKE_PHOTO))
			{
				sdCardTakingPhoto = false;
			}
			else if (msg.name.Equals(JLCommon.CMD_START_RECORD))
			{
				// After a start or stop reply the recording status is requested again, refreshing
				// sdCardRecordState, which SDCardTakePhoto checks before capturing.
				JLBridge.RequestStatus(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_GET_RECORDING_STATUS);
			}
			else if (msg.name.Equals(JLCommon.CMD_STOP_RECORD))
			{
				JLBridge.RequestStatus(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_GET_RECORDING_STATUS);
			}
			else if (msg.name.Equals(JLCommon.CMD_DEVICE_MODE))
			{
				deviceMode = msg.args[0];
				if (deviceMode.Equals(JLCommon.ARGS_PHOTO_MODE))
				{
					if (wantToTakePhotoInSDCard)
					{
						// The flag is cleared before re-entering SDCardTakePhoto, which now finds
						// photo mode and sends the real capture command with the callback it
						// stored earlier.
						wantToTakePhotoInSDCard = false;
						// 模式切换命令不会回调，直接执行拍照回调
						SDCardTakePhoto(callbacks[JLCommon.CMD_TAKE_PHOTO]);

					}
				}
				else if (deviceMode.Equals(JLCommon.ARGS_VIDEO_MODE))
				{
					if (wantToRecordInSDCard)
					{
						wantToRecordInSDCard = false;
						// 模式切换命令不会回调，直接执行录像回调
						Debug.Log("开始录像");
						SDCardStartRecord(callbacks[JLCommon.CMD_START_RECORD]);
					}
				}
			}
			else if (msg.name.Equals(JLCommon.CMD_CUSTOM_VERIFY))
			{
				Debug.Log("Receive Verify Cmd");
				StopCoroutine(waitForVerifyCoroutine);

				// A reply whose argument count differs from the 10 challenge bytes fails at once,
				// without parsing.
				if (msg.args.Length != verifyData.Length)
				{
					if (onVerifyDevcie != null)
					{
						onVerifyDevcie.Invoke(false);
					}
				}
				else
				{
					// Each argument is parsed as a decimal byte string, for example "19" becomes
					// 19, before the comparison with verifyData.
					byte[] recData = new byte[msg.args.Length];
					for (int i = 0; i < msg.args.Length; i++)
					{
						recData[i] = byte.Parse(msg.args[i]);
					}

					// Starts as true and drops to false at the first byte that differs.
					isVerified = true;
					for (int i = 0; i < verifyData.Length; i++)
					{
						if (verifyData[i] != recData[i])
						{
							isVerified = false;
							break;
						}
					}

					if (onVerifyDevcie != null)
					{
						onVerifyDevcie.Invoke(isVerified);
					}
				}

			}
		});
		// Recording status and device mode are fetched right after connecting so the SD card
		// methods have current values to branch on.
		onConnect.AddListener(delegate ()
		{
			JLBridge.RequestStatus(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_GET_RECORDING_STATUS);
			JLBridge.RequestStatus(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_DEVICE_MODE);
			// With verification turned off, the device is marked verified and success is reported
			// without any exchange.
			if (allowVerifyDevice)
			{
				VerifyDevice();
				waitForVerifyCoroutine = StartCoroutine(WaitForVerify());
			}
			else
			{
				isVerified = true;
				onVerifyDevcie.Invoke(true);
			}
		});
		// Any native error also marks the device as disconnected.
		onError.AddListener(delegate (string error)
		{
			Debug.LogError("收到错误: " + error);
			isConnected = false;
		});
	}

	public static JLRemoteDevice GetInstance()
	{
		return instance;
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	public void RequestStatus(string id, string cmd)
	{
		JLBridge.RequestStatus(id, cmd);
	}

	public void SendCommand(string id, string cmd, params string[] args)
	{
		JLBridge.SendCommand(id, cmd, args);
	}

	public void CreateClient()
	{
		JLBridge.CreateClient();
	}

	public void CloseClient()
	{
		isConnected = false;
		JLBridge.CloseClient();
	}

	public int GetRTVideoTexture()
	{
		return JLBridge.CreateTexture();
	}

	public void SetRTPlayOn(bool isON)
	{
		JLBridge.SetRTPlayOn(isON);
	}

	public bool HasFrameUpdated()
	{
		return JLBridge.HasFrameUpdated();
	}

	public void TakePhoto()
	{
		Debug.Log("TakePhoto");
		System.DateTime now = System.DateTime.Now;
		// The timestamp runs down to hundredths of a second, so two captures within the same
		// second get different file names.
		string fileName = now.ToString("yyyy-MM-dd-HH-mm-ss-ff") + ".jpg";
		string strPath = GetMediaPath();
		strPath = Path.Combine(strPath, fileName);
		JLBridge.TakePhoto(strPath);
	}

	public void StopNoCardRecord()
	{
		JLBridge.StopNoCardRecord();
	}

	/// <summary>
	/// Records on the phone side instead of the SD card; folder, file name, frame rate, frame size
	/// and intervalTime all go to the native recorder.
	/// </summary>
	public void StartNoCardRecord()
	{
		string strPath = GetMediaPath();
		System.DateTime now = System.DateTime.Now;
		string fileName = now.ToString("yyyy-MM-dd-HH-mm-ss-ff") + ".avi";
		JLBridge.StartNoCardRecord(strPath, fileName, frameRate, videoWidth, videoHeight, intervalTime);
	}

	public bool IsRecording
	{
		get 
		{
			return JLBridge.IsRecording();
		}
	}

	/// <summary>
	/// Builds storage directory, then product name, then saveFolder, creating each level and a
	/// preview subfolder if missing, and returns the saveFolder level. It needs a NativeHelper
	/// component on the same GameObject.
	/// </summary>
	public string GetMediaPath()
	{
		NativeHelper nativeHelper = GetComponent<NativeHelper>();
		string storageDir = nativeHelper.GetStorageDirectory();
		string savePath = Path.Combine(storageDir, Application.productName);
		if (!Directory.Exists(savePath))
		{
			Directory.CreateDirectory(savePath);
		}
		string saveFolderPath = Path.Combine(savePath, saveFolder);
		if (!Directory.Exists(saveFolderPath))
		{
			Directory.CreateDirectory(saveFolderPath);
		}

		string previewPath = Path.Combine(saveFolderPath, "preview");
		if (!Directory.Exists(previewPath))
		{
			Directory.CreateDirectory(previewPath);
		}

		return saveFolderPath;
	}

	/// <summary>
	/// Walks the same directory chain as GetMediaPath but returns the preview subfolder.
	/// </summary>
	public string GetPreviewPath()
	{
		NativeHelper nativeHelper = GetComponent<NativeHelper>();
		string storageDir = nativeHelper.GetStorageDirectory();
		string savePath = Path.Combine(storageDir, Application.productName);
		if (!Directory.Exists(savePath))
		{
			Directory.CreateDirectory(savePath);
		}
		string saveFolderPath = Path.Combine(savePath, saveFolder);
		if (!Directory.Exists(saveFolderPath))
		{
			Directory.CreateDirectory(saveFolderPath);
		}

		string previewPath = Path.Combine(saveFolderPath, "preview");
		if (!Directory.Exists(previewPath))
		{
			Directory.CreateDirectory(previewPath);
		}
		Debug.Log("previewPath " + previewPath);
		return previewPath;
	}

	public void GetSDCardState(Finished callback)
	{
		// The reply is handled twice: the Awake listener caches sdCardState, then the callback
		// stored here receives the message.
		callbacks[JLCommon.CMD_SDCARD_STATE] = callback;
		JLBridge.RequestStatus(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_SDCARD_STATE);
	}

	public void SDCardTakePhoto(Finished callback)
	{
		// Requests are dropped, and their callback is never called, while a capture is outstanding
		// or the card reports recording.
		if (sdCardTakingPhoto)
		{
			return;
		}
		if (sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING))
		{
			return;
		}
		callbacks[JLCommon.CMD_TAKE_PHOTO] = callback;
		// In photo mode the capture is sent now; otherwise a mode switch is sent, and the pending
		// flag makes the mode-report handler call this method again.
		if (deviceMode.Equals(JLCommon.ARGS_PHOTO_MODE))
		{
			Debug.Log("开始SD卡拍照");
			sdCardTakingPhoto = true;
			JLBridge.SendCommand(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_TAKE_PHOTO, new string[] { JLCommon.ARGS_TAKE_PHOTO });
		}
		else
		{
			wantToTakePhotoInSDCard = true;
			Debug.Log("设备不是拍照模式");
			JLBridge.SendCommand(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_DEVICE_MODE, new string[] { JLCommon.ARGS_PHOTO_MODE });
		}
	}

	public void SDCardStartRecord(Finished callback)
	{
		// Unlike SDCardTakePhoto there is no busy or recording check; the mode handling is the
		// same, with wantToRecordInSDCard as the pending flag.
		callbacks[JLCommon.CMD_START_RECORD] = callback;
		if (deviceMode.Equals(JLCommon.ARGS_VIDEO_MODE))
		{
			JLBridge.SendCommand(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_START_RECORD, new string[] { JLCommon.ARGS_START_RECORD });
		}
		else
		{
			wantToRecordInSDCard = true;
			Debug.Log("切换成录像模式");
			JLBridge.SendCommand(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_DEVICE_MODE, new string[] { JLCommon.ARGS_VIDEO_MODE });
		}
	}

	public void SDCardStopRecord(Finished callback)
	{
		callbacks[JLCommon.CMD_STOP_RECORD] = callback;
		// The stop reply makes the Awake listener request the recording status, then this callback
		// runs.
		JLBridge.SendCommand(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_STOP_RECORD, new string[] { JLCommon.ARGS_STOP_RECORD });
	}

	/// <summary>
	/// 验证设备
	/// </summary>
	public void VerifyDevice()
	{
		// Each call makes a new random challenge, encrypts it with the two static key bytes and
		// sends it as hex pairs, for example bytes 0x0A,0xFF become "0A-FF" and then the arguments
		// "0A" and "FF".
		if (isVerified == false)
		{
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(verifyData);
			}
			string strTo = BitConverter.ToString(verifyData);
			NotificationCenter.Instance.Post("Message", "加密前：" + strTo);
			Cipher cipher = new Cipher(key1, key2);
			byte[] encrypted = cipher.Encrypt(verifyData);
			Debug.Log("加密后：" + BitConverter.ToString(encrypted));
			NotificationCenter.Instance.Post("Message", "加密后发送：" + BitConverter.ToString(encrypted));
			string[] strToArray = BitConverter.ToString(encrypted).Split(new char[] { '-' });

			SendCommand(JLCommon.CMD_ID_CUSTOM, JLCommon.CMD_CUSTOM_VERIFY, strToArray);
		}
		else
		{
			// Already verified: the stored result is reported without a new exchange.
			onVerifyDevcie.Invoke(isVerified);
		}
	}

	/// <summary>
	/// Resends the challenge once a second, three times, while unverified. Each resend replaces
	/// verifyData, so only a reply to the newest challenge can match. If still unverified after
	/// about three seconds, it posts a timeout message and reports failure.
	/// </summary>
	IEnumerator WaitForVerify()
	{
		int i = 0;
		while (i < 3)
		{
			yield return new WaitForSeconds(1.0f);
			if (isVerified == false)
			{
				VerifyDevice();
			}
			i++;
		}

		if (isVerified == false)
		{
			NotificationCenter.Instance.Post("Message", "验证超时");
			if (onVerifyDevcie != null)
			{
				onVerifyDevcie.Invoke(false);
			}
		}
	}

	public void StartControl(int interval)
	{
		JLBridge.StartControl(interval);
	}

	public void EndControl()
	{
		JLBridge.EndControl();
	}

	public void CommandChanged(string id, string key, string[] args)
	{
		JLBridge.CommandChanged(id, key, args);
	}

	/// <summary>
	/// 设置是否静音录制模式
	/// </summary>
	/// <param name="silence">是否静音录制</param>
	public void SetIsSilence(bool silence)
	{
		JLBridge.SetIsSilence(silence);
	}

	public bool IsSilence()
	{
		return JLBridge.IsSilence();
	}

	#region native messages
	public void OnConnected(string msg)
	{
		Debug.Log("OnConnected");
		// isConnected is set before onConnect fires, so the connect listener's status requests run
		// with the flag already true.
		isConnected = true;
		onConnect.Invoke();
	}

	public void OnReceive(string msg)
	{
		// The raw native string is parsed into a JLMessage; all onReceive listeners run first,
		// then the stored callback for message.name if one exists and is non-null.
		JLMessage message = new JLMessage(msg);
		onReceive.Invoke(message);
		Finished callback;
		if (callbacks.TryGetValue(message.name, out callback) && callback != null)
		{
			callback(message);
		}
	}

	public void OnError(string error)
	{
		onError.Invoke(error);
	}

	public void OnDisconnected(string msg)
	{
		isConnected = false;
		onConnectionBroken.Invoke();
	}

	public void OnTakePhoto(string path)
	{
		onTakePhoto.Invoke();
	}

	/// <summary>
	/// "state,text" when a phone-side recording can't be written.
	/// </summary>
	public void OnNoCardRecordError(string msg)
	{
		// Splits only at the first comma, so the text may itself contain commas: "3,no space,
		// retry" gives code 3 and text "no space, retry".
		string[] parts = msg.Split(new char[] { ',' }, 2);
		onRecordError.Invoke(int.Parse(parts[0]), parts[1]);
	}
	#endregion
}
