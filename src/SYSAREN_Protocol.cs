/*
 * Holds the live stick values and flags for the flight protocol and builds them into an 8-byte
 * packet each time data is read. One instance is created on demand and kept across scene loads.
 * Between StartSend and StopSend, each physics step turns the packet into hex strings and passes
 * them to JLRemoteDevice.CommandChanged while that device reports a connection.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// XHY协议
/// </summary>
public class SYSAREN_Protocol : MonoBehaviour
{
    /// <summary>
    /// The speed values are 0, 1 and 2, ORed into byte 6 together with the function flags, which
    /// start at bit 2.
    /// </summary>
    public static int FLAG_SPEED1 = 0;
    public static int FLAG_SPEED2 = FLAG_SPEED1 + 1;
    public static int FLAG_SPEED3 = FLAG_SPEED2 << 1;
    public static int FLAG_CORRECTION = 1 << 2;
    public static int FLAG_LAND_OR_TAKE_OFF = 1 << 3;
    public static int FLAG_STOP_OR_START = 1 << 4;

    private static SYSAREN_Protocol instance;

    public float duration = 0.02f;
    private bool started;
    public bool paused;
    private float cost;

    public byte upDown;
    public byte rotate;
    public byte forwardBackward;
    public byte leftRight;

    public int currentAdjust;
    public int[] adjusts = new int[3];
    private int[] adjustsName = new int[3];

    private int functionFlag = 0;

    public int speed = FLAG_SPEED3;

    public int textNumber;

    public static SYSAREN_Protocol Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SYSAREN_Protocol");
                instance = go.AddComponent<SYSAREN_Protocol>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }   

    public byte[] data
    {
        get
        {
            bytes[0] = 0xF0;
            bytes[1] = upDown;
            bytes[2] = rotate;
            bytes[3] = forwardBackward;
            bytes[4] = leftRight;
            // Byte 5 joins the selected trim's name bit with its value. With currentAdjust 1 that
            // is 64 | 16 = 80, and currentAdjust must stay between 0 and 2.
            bytes[5] = (byte)(adjustsName[currentAdjust] | adjusts[currentAdjust]);
            bytes[6] = (byte)(functionFlag | speed);
            // The checksum adds bytes 1 to 6, leaving out the header byte, and keeps the low byte.
            // With sticks at 128, byte 5 at 80 and byte 6 at 2, the sum is 594, which gives 82.
            bytes[7] = (byte)((bytes[1] + bytes[2] + bytes[3] + bytes[4] + bytes[5] + bytes[6]) & 0xFF);
            return bytes;
        }
    }

    /// <summary>
    /// One array is reused, so every read of data overwrites what an earlier caller holds.
    /// </summary>
    private byte[] bytes = new byte[8];

    private SYSAREN_Protocol()
    {

    }

    public override string ToString()
    {
        string text = string.Empty;
        foreach (var item in data)
        {
            text += " " + item; 
        }
        return text;
    }

    /// <summary>
    /// The flag stays set for four frames and is then cleared. If two calls with the same flag
    /// overlap, the flag is cleared when the first one ends.
    /// </summary>
    IEnumerator AddFunctionFlagImpl(int flag)
    {
        this.functionFlag |= flag;

        for (int i = 0; i < 4; i++)
        {
            yield return null;
        }

        this.functionFlag &= ~flag;
    }

    public void AddFunctionFlag(int flag)
    {
        StartCoroutine(AddFunctionFlagImpl(flag));
    }

    IEnumerator StopImpl()
    {
        Debug.Log("停止，发送紧急降落指令");
        started = false;
        yield return null;
    }

    private void Awake()
    {
        adjusts[0] = 1 << 4;
        adjusts[1] = adjusts[0];
        adjusts[2] = adjusts[1];

        adjustsName[0] = 1 << 5;
        adjustsName[1] = adjustsName[0] << 1;
        adjustsName[2] = adjustsName[1] << 1;
    }

    public void StartSend()
    {
        if (started)
        {
            return;
        }
        started = true;

        JLRemoteDevice remote = JLRemoteDevice.GetInstance();
        remote.StartControl(35);
    }

    public void StopSend()
    {
        started = false;
        JLRemoteDevice remote = JLRemoteDevice.GetInstance();
        remote.EndControl();
    }

    private void FixedUpdate()
    {
        JLRemoteDevice remote = JLRemoteDevice.GetInstance();
        if (started && remote.isConnected)
        {
            // BitConverter.ToString gives hyphen-separated hex, so the split yields one
            // two-character string per byte.
            string str = System.BitConverter.ToString(data);
            string[] sArray = str.Split(new char[] { '-' });
            remote.CommandChanged(JLCommon.CMD_ID_CUSTOM, JLCommon.CMD_CUSTOM_FLY, sArray);
        }
    }
}
