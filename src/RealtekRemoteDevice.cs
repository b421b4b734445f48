/*
 * Talks to the camera through HTTP POSTs. Each request runs on the thread pool through Send, and
 * its callback is queued for Update to run on the main thread. Command wraps a name and data in
 * the JSON envelope and posts it to commandPath. Firmware updates chain these callbacks: upload
 * chunks one after another, then burn-progress polls spaced by a coroutine. One instance is kept
 * across scene loads, and it needs a NativeHelper on the same object for its storage paths.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using MiniJSON;

/// <summary>
/// HTTP client of the Realtek camera. Requests are JSON {"command": ..., "data": ...}; replies are
/// {"status": "succeed", "data": {...}}. Callbacks get (error, body) on the main thread.
/// </summary>
public class RealtekRemoteDevice : MonoBehaviour
{
	public delegate void Finished(string error, string msg);
	public delegate void Progress(long sent, long total);

	public string address = "http://192.168.1.1";
	public string rtspAddress = "rtsp://192.168.1.1/live";
	public string commandPath = "/cgi-bin/param.cgi";
	public string uploadPath = "/cgi-bin/upload.cgi";
	/// <summary>
	/// Firmware file, relative to the phone's storage directory.
	/// </summary>
	public string firmwareFile = "firmware.bin";
	public int uploadChunkSize = 64 * 1024;
	public float burnPollInterval = 0.5f;
	public string saveFolder = "Record";

	private static RealtekRemoteDevice instance = null;
	private static readonly HttpClient client = new HttpClient();
	private ConcurrentQueue<Action> mainThreadActions = new ConcurrentQueue<Action>();

	public void Awake()
	{
		// A second instance destroys its whole object at once, so the first one stays the one
		// GetInstance returns.
		if (instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		instance = this;
		GameObject.DontDestroyOnLoad(gameObject);
	}

	public static RealtekRemoteDevice GetInstance()
	{
		return instance;
	}

	void Update()
	{
		Action action;
		// Callbacks run only while this component updates. The queue is drained completely each
		// frame, including actions queued during the loop.
		while (mainThreadActions.TryDequeue(out action))
		{
			action();
		}
	}

	private void Send(string path, HttpContent content, Finished done)
	{
		Task.Run(async () =>
		{
			string error = null;
			string body = null;
			try
			{
				HttpResponseMessage response = await client.PostAsync(address + path, content);
				body = await response.Content.ReadAsStringAsync();
				// A non-success status keeps the body but sets an error such as "HTTP 500". An
				// exception leaves the body null and uses its message as the error.
				if (!response.IsSuccessStatusCode)
				{
					error = "HTTP " + (int)response.StatusCode;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			// done is never called on the worker thread, so callbacks can touch Unity objects.
			mainThreadActions.Enqueue(() => done(error, body));
		});
	}

	public void Post(string path, string json, Finished done)
	{
		Send(path, new StringContent(json, Encoding.UTF8, "application/json"), done);
	}

	private void Command(string command, object data, Finished done)
	{
		Dictionary<string, object> root = new Dictionary<string, object>();
		root.Add("command", command);
		// Null data is still sent, as a JSON null.
		root.Add("data", data);
		Post(commandPath, Json.Serialize(root), done);
	}

	public void GetStreamProfile1(Finished done)
	{
		Command("getStreamProfile1", null, done);
	}

	public void GetStatus(Finished done)
	{
		Command("getStatus", null, done);
	}

	public void GetSoftApInfo(Finished done)
	{
		Command("getSoftApInfo", null, done);
	}

	public void SetResolution(string resolution, Finished done)
	{
		Command("setResolution", resolution, done);
	}

	public void SetFrameRate(long fps, Finished done)
	{
		Command("setFrameRate", fps, done);
	}

	public void SetBitRate(long bitRate, Finished done)
	{
		Command("setBitRate", bitRate, done);
	}

	public void SetSoftApInfo(Dictionary<string, object> softapInfo, Finished done)
	{
		Command("setSoftApInfo", softapInfo, done);
	}

	/// <summary>
	/// Uploads the firmware file chunk by chunk, reporting the bytes sent after each one.
	/// </summary>
	public void StartOTAUpdate(Progress progress, Finished done)
	{
		string path = Path.Combine(GetComponent<NativeHelper>().GetStorageDirectory(), firmwareFile);
		if (!File.Exists(path))
		{
			done("firmware not found: " + path, null);
			return;
		}
		UploadChunk(File.ReadAllBytes(path), 0, progress, done);
	}

	private void UploadChunk(byte[] firmware, int offset, Progress progress, Finished done)
	{
		// With the 64 KiB default, a 150000-byte file is sent as chunks of 65536, 65536 and 18928
		// bytes, reporting 65536, 131072 and 150000 of 150000. An empty file sends one empty
		// chunk, reports 0 of 0 and finishes.
		int length = Math.Min(uploadChunkSize, firmware.Length - offset);
		ByteArrayContent content = new ByteArrayContent(firmware, offset, length);
		Send(uploadPath + "?offset=" + offset + "&total=" + firmware.Length, content, delegate (string error, string msg)
		{
			// The first failed chunk ends the upload, and no later chunk is sent.
			if (!string.IsNullOrEmpty(error))
			{
				done(error, msg);
				return;
			}
			progress(offset + length, firmware.Length);
			if (offset + length < firmware.Length)
			{
				UploadChunk(firmware, offset + length, progress, done);
			}
			else
			{
				done(null, msg);
			}
		});
	}

	/// <summary>
	/// Starts burning the uploaded firmware and polls its progress, 0 to 100, until it is done.
	/// </summary>
	public void Burning(Progress progress, Finished done)
	{
		Command("startBurning", null, delegate (string error, string msg)
		{
			if (!string.IsNullOrEmpty(error))
			{
				done(error, msg);
				return;
			}
			PollBurning(progress, done);
		});
	}

	private void PollBurning(Progress progress, Finished done)
	{
		Command("getBurnProgress", null, delegate (string error, string msg)
		{
			if (!string.IsNullOrEmpty(error))
			{
				done(error, msg);
				return;
			}
			Dictionary<string, object> root = Json.Deserialize(msg) as Dictionary<string, object>;
			Dictionary<string, object> data = root["data"] as Dictionary<string, object>;
			// The reply must carry an integer progress under data.
			long percent = (long)data["progress"];
			progress(percent, 100);
			if (percent >= 100)
			{
				done(null, msg);
			}
			else
			{
				// Below 100 the next poll waits burnPollInterval, so polls are spaced by at least
				// that plus the round trip.
				StartCoroutine(PollLater(progress, done));
			}
		});
	}

	private System.Collections.IEnumerator PollLater(Progress progress, Finished done)
	{
		yield return new WaitForSeconds(burnPollInterval);
		PollBurning(progress, done);
	}

	public string GetMediaPath()
	{
		string storageDir = GetComponent<NativeHelper>().GetStorageDirectory();
		// The result is the storage directory, then productName, then saveFolder; the folder is
		// created if it is missing.
		string savePath = Path.Combine(storageDir, Application.productName, saveFolder);
		Directory.CreateDirectory(savePath);
		return savePath;
	}
}
