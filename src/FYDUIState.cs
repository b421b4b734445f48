using UnityEngine;

/// <summary>
/// Control settings stored in PlayerPrefs. The properties read and write PlayerPrefs directly,
/// while speedIndex is loaded once and stored only by Save.
/// </summary>
public class FYDUIState {
	private static FYDUIState instance = null;

	//本地存储
	//速度档位
	public static string PREF_SPEED_INDEX = "jl_pref_speed_index";
	///右手模式
	public static string PREF_RIGHT_HAND_MODE = "jl_pref_right_hand_mode";
	///ELE滑块位置
	public static string PREF_ELE_SEEKBAR_VALUE = "jl_pref_ele_seekbar_value";
	///AIL滑块位置
	public static string PREF_AIL_SEEKBAR_VALUE = "jl_pref_ail_seekbar_value";
	///RUDD滑块位置
	public static string PREF_RUDD_SEEKBAR_VALUE = "jl_pref_rudd_seekbar_value";


	///自动保存参数
	public static string PREF_AUTO_SAVE_PARAMETERS = "jl_pref_auto_save_paramters";
	public static FYDUIState Instance{
		get{
			if (instance == null) {
				instance = new FYDUIState ();
				instance.init ();
			}
			return instance;
		}
	}

	public bool noHeadMode;
	public bool enableGyroscope;
	public bool staticHeightMode;
	public bool gravityMode;
	public int speedIndex;
	public bool vrMode;

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="FYDUIState"/> right hand mode.
	/// </summary>
	/// <value><c>true</c> if right hand mode; otherwise, <c>false</c>.</value>
	public bool rightHandMode{
		get{ 
			return PlayerPrefs.GetInt (FYDUIState.PREF_RIGHT_HAND_MODE, 0) == 1;
		}
		set{ 
			PlayerPrefs.SetInt (FYDUIState.PREF_RIGHT_HAND_MODE, value ? 1 : 0);
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="FYDUIState"/> auto save parameters.
	/// </summary>
	/// <value><c>true</c> if auto save parameters; otherwise, <c>false</c>.</value>
	public bool autoSaveParamters{
		get{ 
			// Defaults to on when nothing has been saved yet.
			return PlayerPrefs.GetInt (FYDUIState.PREF_AUTO_SAVE_PARAMETERS, 1) == 1;
		}
		set{ 
			PlayerPrefs.SetInt (FYDUIState.PREF_AUTO_SAVE_PARAMETERS, value ? 1 : 0);
		}
	}

	/// <summary>
	/// ELE滑块位置
	/// </summary>
	/// <value>The ele seekbar value.</value>
	public int ELESeekbarValue{
		get{ 
			return PlayerPrefs.GetInt (FYDUIState.PREF_ELE_SEEKBAR_VALUE, 0);
		}
		set{ 
			PlayerPrefs.SetInt (FYDUIState.PREF_ELE_SEEKBAR_VALUE, value);
		}
	}

	/// <summary>
	/// AIL滑块位置
	/// </summary>
	/// <value>The ail seekbar value.</value>
	public int AILSeekbarValue{
		get{ 
			return PlayerPrefs.GetInt (FYDUIState.PREF_AIL_SEEKBAR_VALUE, 0);
		}
		set{ 
			PlayerPrefs.SetInt (FYDUIState.PREF_AIL_SEEKBAR_VALUE, value);
		}
	}

	/// <summary>
	/// RUDD滑块位置
	/// </summary>
	/// <value>The rudd seekbar value.</value>
	public int RUDDSeekbarValue{
		get{ 
			return PlayerPrefs.GetInt (FYDUIState.PREF_RUDD_SEEKBAR_VALUE, 0);
		}
		set{ 
			PlayerPrefs.SetInt (FYDUIState.PREF_RUDD_SEEKBAR_VALUE, value);
		}
	}

	/// <summary>
	/// Runs once, when Instance first creates the object; a missing value gives speed index 0.
	/// </summary>
	private void init(){
		speedIndex = PlayerPrefs.GetInt (FYDUIState.PREF_SPEED_INDEX, 0);
	}

	public void Save(){
		PlayerPrefs.SetInt (FYDUIState.PREF_SPEED_INDEX, speedIndex);
	}
}
