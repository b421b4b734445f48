/*
 * Backs a settings screen. Start reads stored preferences and the shared UI state and sets each
 * switch button's sprite to match. The click handlers toggle a value and repaint its sprite. For
 * the preview size and voice option, they also write the value back to PlayerPrefs. The auto-save
 * and right-hand flags are toggled on the shared state object, not written to PlayerPrefs here.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SettingController : MonoBehaviour {

	public GameObject hudPrefabs;

	public Button saveParamtersBtn;
	public Button rightHandModeBtn;
	public Button preview720pBtn;

	public Sprite spriteSwitchOn;
	public Sprite spriteSwitchOff;

	string sizeMode;
	string videoQuality;
	int saveInPhone;
	int channel;
	FYDUIState uiState;
	// Use this for initialization
	void Start () {
		
		sizeMode = PlayerPrefs.GetString("JL_SizeMode");
		videoQuality = PlayerPrefs.GetString("JL_VideoQuality");
		// Second arguments are the defaults used when the key has never been stored.
		saveInPhone = PlayerPrefs.GetInt("JL_SaveInPhone",1);
		channel = PlayerPrefs.GetInt("JL_Channel",0);
		bool isSupportHD =  PlayerPrefs.GetInt("JL_SupportHD",0) == 1;

		uiState = FYDUIState.Instance;

		// Any stored mode other than the VGA constant shows the 720p switch as on.
		if (sizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA)) {
			preview720pBtn.image.sprite = this.spriteSwitchOff;
		}
		else {
			preview720pBtn.image.sprite = this.spriteSwitchOn;
		}

		if (uiState.autoSaveParamters) {
			saveParamtersBtn.image.sprite = this.spriteSwitchOn;
		}
		else {
			saveParamtersBtn.image.sprite = this.spriteSwitchOff;
		}

		if (uiState.rightHandMode) {
			rightHandModeBtn.image.sprite = this.spriteSwitchOn;
		}
		else {
			rightHandModeBtn.image.sprite = this.spriteSwitchOff;
		}
	}

	public void OnResetParamtersClick() 
	{
		uiState.AILSeekbarValue = 0;
		uiState.ELESeekbarValue = 0;
		uiState.RUDDSeekbarValue = 0;

		// Each reset spawns a fresh HUD from the prefab that shows a success message, with Hide
		// called with 2.
		GameObject newHUD =  Instantiate(hudPrefabs);
		newHUD.GetComponent<HUD>().message =  I18n.Instance.s("Reset successful");
		newHUD.GetComponent<HUD>().type = HUD.Type.Success;
		newHUD.GetComponent<HUD>().Show();
		newHUD.GetComponent<HUD>().Hide(2);
	}

	public void OnPreviewBtnClick() 
	{
		if (sizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA)) {
			sizeMode = JLCommon.ARGS_RT_STREAM_720P;
			preview720pBtn.image.sprite = this.spriteSwitchOn;
		}
		else {
			sizeMode = JLCommon.ARGS_RT_STREAM_VGA;
			preview720pBtn.image.sprite = this.spriteSwitchOff;
		}
		// Saved immediately on each click so the choice persists without a separate save step.
		PlayerPrefs.SetString("JL_SizeMode", sizeMode);
	}

	public void OnAutoSaveBtnClick() {
		uiState.autoSaveParamters = !uiState.autoSaveParamters;

		if (uiState.autoSaveParamters) {
			saveParamtersBtn.image.sprite = this.spriteSwitchOn;
		}
		else {
			saveParamtersBtn.image.sprite = this.spriteSwitchOff;
		}
	}

	public void OnRightHandModeBtnClick() {
		uiState.rightHandMode = !uiState.rightHandMode;

		if (uiState.rightHandMode) {
			rightHandModeBtn.image.sprite = this.spriteSwitchOn;
		}
		else {
			rightHandModeBtn.image.sprite = this.spriteSwitchOff;
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void Back()
	{
		LoadManager.Instance.Back (false);
	}

	public void OnRTSVoiceValueChanged(bool isOn) {
		if (isOn) {
			// Stored as 1 or 0 since PlayerPrefs has no bool type.
			PlayerPrefs.SetInt ("JL_RTSVoiceOpened", 1);
		} else {
			PlayerPrefs.SetInt ("JL_RTSVoiceOpened", 0);
		}
	}
} //类
