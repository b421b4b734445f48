/// <summary>
/// Topic ids, commands and argument values of the JL camera's control protocol (CTP).
/// </summary>
public class JLCommon {
	public const string CTP_ID_DEFAULT = "0";
	public const string CMD_ID_CUSTOM = "1";

	public const string CMD_APP_REQUEST_CONNECTION = "APP_ACCESS";
	public const string CMD_SDCARD_STATE = "SD_STATUS";
	public const string CMD_GET_RECORDING_STATUS = "VIDEO_CTRL";
	public const string CMD_DEVICE_MODE = "DEV_MODE";
	public const string CMD_TAKE_PHOTO = "PHOTO_CTRL";
	public const string CMD_START_RECORD = "VIDEO_START";
	public const string CMD_STOP_RECORD = "VIDEO_STOP";
	/// <summary>
	/// Both opens the real-time stream and asks its state. The reply's args are: success, quality,
	/// opened or closed, width, height, light, frame interval in µs, 720p support.
	/// </summary>
	public const string CMD_RT_STREAM_OPEN = "OPEN_RT_STREAM";
	/// <summary>
	/// The reply's args[0] is "0" on success.
	/// </summary>
	public const string CMD_RT_STREAM_CLOSE = "CLOSE_RT_STREAM";
	public const string CMD_CONTROL_RTS_VOICE = "RT_TALK_CTL";
	public const string CMD_CUSTOM_FLY = "FLY_CTRL";
	public const string CMD_CUSTOM_VERIFY = "VERIFY";

	public const string ARGS_NULL = "NULL";
	public const string ARGS_DEVICE_HAS_TAKEN = "taken";
	public const string ARGS_SDCARD_ONLINE = "1";
	public const string ARGS_SDCARD_OFFLINE = "0";
	public const string ARGS_SDCARD_ERROR = "2";
	public const string ARGS_IN_RECORDING = "1";
	public const string ARGS_DEVICE_MODE_FAILURE = "-1";
	public const string ARGS_VIDEO_MODE = "0";
	public const string ARGS_PHOTO_MODE = "1";
	public const string ARGS_TAKE_PHOTO = "1";
	public const string ARGS_TAKE_PHOTO_SUCCESS = "0";
	public const string ARGS_START_RECORD = "1";
	public const string ARGS_START_RECORD_SUCCESS = "0";
	public const string ARGS_STOP_RECORD = "0";
	public const string ARGS_STOP_RECORD_SUCCESS = "0";
	public const string ARGS_RT_STREAM_OPEN_SUCCESS = "0";
	public const string ARGS_RT_STREAM_OPENED = "1";
	public const string ARGS_RT_STREAM_CLOSED = "0";
	public const string ARGS_RT_STREAM_CLOSE = "0";
	public const string ARGS_RT_STREAM_OPEN_FLUENCY = "0";
	public const string ARGS_RT_STREAM_VGA = "0";
	public const string ARGS_RT_STREAM_720P = "1";
	public const string ARGS_SUPPORT_720P = "1";
	public const string ARGS_NO_SUPPORT_720P = "0";
	public const string ARGS_OPEN_RTS_VOICE = "1";
	public const string ARGS_CLOSE_RTS_VOICE = "0";
}
