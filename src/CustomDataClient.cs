/*
 * Sends strings as UDP datagrams to one configured address and port. OnConnected or InitSocket
 * must run before Send. CloseSocket releases the socket and clears isInited, so InitSocket can run
 * again.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading;

public class CustomDataClient : MonoBehaviour {
	IPEndPoint endPoint;
	Socket socket;
	Thread sendThread;
	public bool isInited = false;
	public string address = "192.168.1.1";
	public int port = 5013;
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {

	}

	public void OnConnected(){
		InitSocket ();
	}
	/// <summary>
	/// 初始化
	/// </summary>
	public void InitSocket()
	{
		endPoint=new IPEndPoint(IPAddress.Parse(address),port);//建立端口对象
		socket=new Socket(AddressFamily.InterNetwork,SocketType.Dgram,ProtocolType.Udp);//建立套借字对象
		isInited = true;
	}

	public void Send(string data){
		Debug.Log ("Send: "+data);
		// Each call sends the whole encoded string as one datagram, with no connection or reply.
		byte[] buffer =Encoding.Default.GetBytes(data);//发送的字符串转换为数组
		socket.SendTo(buffer,buffer.Length,SocketFlags.None,endPoint);//发送
	}

	public void CloseSocket(){
		if (socket != null) {
			socket.Close ();
			socket = null;
			isInited = false;
		}
	}
}
