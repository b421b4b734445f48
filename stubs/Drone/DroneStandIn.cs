// Stand-in for the drone (a device) on 127.0.0.1 only: its flight-control receiver (UDP, hex text as
// the JL app sends it) and the Realtek camera's HTTP interface (settings kept in memory, setParam
// flight packets, firmware upload and a burn that progresses over time). Every packet is checked
// (header F0, checksum of bytes 1..6) and reported. A test can make the camera answer with an error
// or not at all.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace StandInDrone
{
	public enum CameraMode { Normal, Error, Silent }

	public sealed class Packet
	{
		public string via;
		public byte[] bytes;
		public bool valid;
		public override string ToString() { return via + " " + BitConverter.ToString(bytes).Replace('-', ' ') + (valid ? " ok" : " BAD"); }
	}

	public sealed class DroneStandIn : IDisposable
	{
		readonly UdpClient udp;
		readonly HttpListener http;
		readonly Action<string> report;
		readonly List<Packet> packets = new List<Packet>();
		readonly List<HttpListenerContext> held = new List<HttpListenerContext>();
		readonly MemoryStream firmware = new MemoryStream();
		DateTime burnStart = DateTime.MaxValue;
		volatile bool closed;

		public int UdpPort { get; private set; }
		public int HttpPort { get; private set; }
		public string HttpAddress { get { return "http://127.0.0.1:" + HttpPort; } }
		public CameraMode cameraMode = CameraMode.Normal;
		public double burnSeconds = 2;
		public string resolution = "1280x720", fwVersion = "V1.0.3";
		public long fps = 30, bitRate = 1024 * 1024;
		public JsonObject softapInfo = new JsonObject { ["ssid"] = "ipcam_1", ["channel"] = 6, ["protocol"] = 1 };

		public DroneStandIn(Action<string> report)
		{
			this.report = report ?? (s => { });
			udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			UdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			HttpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			http = new HttpListener();
			http.Prefixes.Add(HttpAddress + "/");
			http.Start();
			new Thread(ReceiveUdp) { IsBackground = true }.Start();
			new Thread(ServeHttp) { IsBackground = true }.Start();
		}

		public Packet[] Packets { get { lock (packets) return packets.ToArray(); } }
		public int FirmwareLength { get { lock (firmware) return (int)firmware.Length; } }

		Packet Record(string via, byte[] bytes)
		{
			bool valid = bytes.Length == 8 && bytes[0] == 0xF0 && (byte)(bytes[1] + bytes[2] + bytes[3] + bytes[4] + bytes[5] + bytes[6]) == bytes[7];
			Packet p = new Packet { via = via, bytes = bytes, valid = valid };
			lock (packets) packets.Add(p);
			report("[drone] " + p);
			return p;
		}

		void ReceiveUdp()
		{
			IPEndPoint from = null;
			try
			{
				while (true)
				{
					byte[] datagram = udp.Receive(ref from);
					if (closed) return;
					string text = Encoding.ASCII.GetString(datagram);
					byte[] bytes = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(h => Convert.ToByte(h, 16)).ToArray();
					Record("udp", bytes);
				}
			}
			catch (Exception) { }
		}

		void ServeHttp()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = http.GetContext();
					// A request the client dropped, or one still open when the listener closes, ends quietly.
					ThreadPool.QueueUserWorkItem(_ => { try { Answer(context); } catch (Exception) { } });
				}
			}
			catch (Exception) { }
		}

		void Answer(HttpListenerContext context)
		{
			byte[] body;
			using (MemoryStream ms = new MemoryStream())
			{
				context.Request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			JsonNode reply = null;
			try { reply = Flight(context.Request.Url, body) ?? (cameraMode == CameraMode.Normal ? Handle(context.Request.Url, body) : null); }
			catch (Exception e) { report("[camera] bad request: " + e.Message); }
			if (cameraMode == CameraMode.Silent)
			{
				lock (held) held.Add(context);
				return;
			}
			if (cameraMode == CameraMode.Error) reply = null;
			context.Response.StatusCode = reply == null ? 500 : 200;
			byte[] text = Encoding.UTF8.GetBytes(reply == null ? "{\"status\":\"failed\"}" : reply.ToJsonString());
			context.Response.OutputStream.Write(text, 0, text.Length);
			context.Response.Close();
		}

		static JsonObject Succeed(JsonNode data) { return new JsonObject { ["status"] = "succeed", ["data"] = data }; }

		/// <summary>A setParam flight packet reaches the drone whatever the camera answers.</summary>
		JsonNode Flight(Uri url, byte[] body)
		{
			if (url.AbsolutePath != "/cgi-bin/ufoCtrl.cgi") return null;
			JsonNode request = JsonNode.Parse(body);
			if ((string)request["command"] != "setParam") return null;
			Record("http", request["data"].AsArray().Select(n => (byte)(int)n).ToArray());
			return Succeed(null);
		}

		JsonNode Handle(Uri url, byte[] body)
		{
			if (url.AbsolutePath == "/cgi-bin/upload.cgi")
			{
				var query = System.Web.HttpUtility.ParseQueryString(url.Query);
				lock (firmware)
				{
					if (query["offset"] == "0") firmware.SetLength(0);
					firmware.Write(body, 0, body.Length);
					return Succeed(new JsonObject { ["received"] = firmware.Length, ["total"] = long.Parse(query["total"]) });
				}
			}
			JsonNode request = JsonNode.Parse(body);
			string command = (string)request["command"];
			JsonNode data = request["data"];
			report("[camera] " + command + (data == null ? "" : " " + data.ToJsonString()));
			lock (this)
			{
				switch (command)
				{
					case "getStreamProfile1": return Succeed(new JsonObject { ["resolution"] = resolution, ["fps"] = fps, ["bitRate"] = bitRate });
					case "getStatus": return Succeed(new JsonObject { ["sysInfo"] = new JsonObject { ["fwVersion"] = fwVersion } });
					case "getSoftApInfo": return Succeed(new JsonObject { ["softapInfo"] = softapInfo.DeepClone() });
					case "setResolution": resolution = (string)data; return Succeed(null);
					case "setFrameRate": fps = (long)data; return Succeed(null);
					case "setBitRate": bitRate = (long)data; return Succeed(null);
					case "setSoftApInfo": softapInfo = data.AsObject().DeepClone().AsObject(); return Succeed(null);
					case "startBurning":
						if (FirmwareLength == 0) return null;
						burnStart = DateTime.UtcNow;
						return Succeed(null);
					case "getBurnProgress":
						double done = (DateTime.UtcNow - burnStart).TotalSeconds / burnSeconds;
						return Succeed(new JsonObject { ["progress"] = (long)Math.Clamp(done * 100, 0, 100) });
					default: return null;
				}
			}
		}

		public void Dispose()
		{
			closed = true;
			udp.Close();
			lock (held) foreach (HttpListenerContext c in held) c.Response.Abort();
			http.Close();
		}
	}
}
