/*
 * Turns on-screen joysticks, phone tilt, trim seekbars, drawn paths and spoken commands into a
 * SYSAREN_Protocol packet and streams that packet to the connected device. Update maps the stick
 * axes and trims into the protocol fields each frame. FixedUpdate sends protocol.data as
 * space-separated hex text over dataClient every `duration` seconds while the device is connected
 * and not paused. Start wires listeners on the remote device, the recogniser, the seekbars and the
 * path mover, then restores the UI from the shared FYDUIState; OnDestroy takes the device and
 * recogniser listeners off again. The mode properties write through to uiState, so uiState must be
 * assigned before any of them is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class JL_SYSAREN_Controller : ProtocolController {
	public JLRemoteDevice remoteDevice;
	public JLRTPlayControl rtPlayControl;
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	public GameObject toastPrefab;

	public Vector2 leftJoystickPostion;
	public Vector3 rightJoystickPostion;
	/// <summary>
	/// Seconds between packet sends. FixedUpdate adds each fixed step to cost and sends once cost
	/// reaches this value.
	/// </summary>
	public float duration = 0.02f;

	private bool dialogShown = false;
    private FYDUIState uiState;

	public GameObject recodingGroup;
	/// <summary>
	/// Time gathered since the last send. It is reset to zero rather than reduced by duration, so
	/// any overshoot past duration is dropped.
	/// </summary>
	private float cost = 0.0f;

	/// <summary>
	/// Flipped by TurnOut. beingTurnOut blocks that flip while it is true.
	/// </summary>
	private bool readyToTurnOut = false;
	private bool beingTurnOut = false;
	/// <summary>
	/// Set when no-card recording starts and cleared when it stops. SD card loss and OnDisable
	/// check it to stop a recording that is running.
	/// </summary>
	private bool recording = false;

	private SYSAREN_Protocol protocol;

	public int perParameters = 3;
	/// <summary>
	/// The path direction is normalised, so this value is the stick deflection while a path is
	/// followed. The byte mapping in Update expects deflection within -1..1.
	/// </summary>
	public float drawModeDirectionScale = 1.0f;
	/// <summary>
	/// Last path point seen. Vector2.zero means no point has been seen yet.
	/// </summary>
	private Vector2 prePoint;

	PocketSphinx pocketSphinx;
	// Kept so that OnDestroy can take them off the device, which outlives this scene.
	private UnityAction onTakePhotoListener, onConnectListener;
	private UnityAction<string> onErrorListener, onErrorReconnectListener;
	private UnityAction<JLMessage> onReceiveListener;
	private UnityAction<bool> onVerifyListener;
	/// <summary>
	/// Lowercased last partial result. A final result is acted on only when it equals this value.
	/// </summary>
	private string sphinxResult;
	/// <summary>
	/// Counts onTakePhoto callbacks since the last photo click that did not go to the SD card.
	/// </summary>
	private int photoTakenCount;
    /// <summary>
    /// The value must be 0, 1 or 2, because it indexes the three-entry speeds array. The setter
    /// stores it, sets the button label and copies the matching speed flag into the protocol; for
    /// example, 1 gives "60%" and FLAG_SPEED2.
    /// </summary>
    public int speedIndex {
        get {
            return uiState.speedIndex;
        }
        set {
            uiState.speedIndex = value;
            if(speedIndex == 0) {
                speedButton.GetComponentInChildren<Text>().text = "30%";
            } else if (speedIndex == 1) {
                speedButton.GetComponentInChildren<Text>().text = "60%";
            } else if (speedIndex == 2) {
                speedButton.GetComponentInChildren<Text>().text = "100%";
            }
            int[] speeds = { SYSAREN_Protocol.FLAG_SPEED1, SYSAREN_Protocol.FLAG_SPEED2, SYSAREN_Protocol.FLAG_SPEED3 };
            protocol.speed = speeds[value];
            Debug.Log("speed " + protocol.speed);
            Debug.Log("speed1 " + SYSAREN_Protocol.FLAG_SPEED1 + " speed2 " + SYSAREN_Protocol.FLAG_SPEED2 + " speed3 " + SYSAREN_Protocol.FLAG_SPEED3);
        }
    }

    /// <summary>
    /// True only when the "hide_control" pref is 1. A missing key reads as 0, so the controls count
    /// as shown.
    /// </summary>
    private bool isControlHide {
        get {
            return PlayerPrefs.GetInt("hide_control") == 1;
        }
    }

    private bool noHeadMode {
        get {
            return uiState.noHeadMode;
        }
        set {
            uiState.noHeadMode = value;
            if(noHeadMode) {
                // GetComponentInChild skips the button's own Image, so the child icon's sprite
                // changes rather than the button background.
                GetComponentInChild<Image>(noHeadButton).sprite = openNoHeadSprite;
            } else {
                GetComponentInChild<Image>(noHeadButton).sprite = closeNoHeadSprite;
            }
        }
    }

    private bool EnableGyroscope {
        get {
            return uiState.enableGyroscope;
        }
        set {
            uiState.enableGyroscope = value;
            if(uiState.enableGyroscope) {
                GetComponentInChild<Image>(gyroscopeButton).sprite = openGyroscopeSprite;
            } else {
                GetComponentInChild<Image>(gyroscopeButton).sprite = closeGyroscopeSprite;
            }
        }

    }

    /// <summary>
    /// When on, the take-off and stop buttons are shown. Turning it off hides them and stops any
    /// running voice recognition through OnVoiceButtonClick, so the voice button sprite is updated
    /// too.
    /// </summary>
    public bool StaticHeightMode {
        get {
            return uiState.staticHeightMode;
        }
        set {
            uiState.staticHeightMode = value;

            takeOffButton.gameObject.SetActive(uiState.staticHeightMode);
            stopButton.gameObject.SetActive(uiState.staticHeightMode);

            if(uiState.staticHeightMode) {
                GetComponentInChild<Image>(staticHeightButton).sprite = openStaticHeightSprite;
            } else {
                GetComponentInChild<Image>(staticHeightButton).sprite = closeStaticHeightSprite;
                if (pocketSphinx != null && pocketSphinx.isRecognizing) {
                    OnVoiceButtonClick(voiceButton);
                }
                
            }
            // Calling Update directly refreshes the protocol bytes at once instead of on the next
            // frame.
            Update();
        }
    }

    /// <summary>
    /// While on, the right stick cannot be touched and Update fills it from tilt. Turning it off
    /// makes the stick touchable again and re-centres it, so the last tilt does not stay in the
    /// packet. Both steps apply only while the controls are shown.
    /// </summary>
    public bool GravityMode {
        get {
            return uiState.gravityMode;
        }
        set {
            uiState.gravityMode = value;
            if(GravityMode) {
                gravityButton.image.sprite = openGravitySprite;
				if (!isControlHide) {
					rightJoystick.touchable = false;
				}
            } else {
                gravityButton.image.sprite = closeGravitySprite;
				if (!isControlHide) {
					rightJoystick.touchable = true;
                	rightJoystick.InputVector = new Vector2(0.0f, 0.0f);
				}
            }
			
			Update();
        }
    }

	// Use this for initialization
	void Start() {
		Umeng.GA.StartLevel("VGA模式");
		SetupPocketSphinx();

		remoteDevice = JLRemoteDevice.GetInstance();
		protocol = SYSAREN_Protocol.Instance;

		Debug.Log("persistentDataPath " + Application.persistentDataPath);
		Debug.Log(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

		// After OnPhotoClick sets the count to 0 and takes one photo, callbacks 1 and 2 each
		// request another photo. Callback 3 requests nothing, raises the count to 3 and shows the
		// toast. Later callbacks only raise the count.
		remoteDevice.onTakePhoto.AddListener(onTakePhotoListener = () => {
			if(photoTakenCount < 2) {
				remoteDevice.TakePhoto();
			}
			
			photoTakenCount++;

			if(photoTakenCount == 3) {
				ShowToast("Take Photo");
			}
			
		});
		remoteDevice.onRecordError.AddListener(OnRecordError);
		recodingGroup.SetActive(false);
		
		// Handles a connection that is already up when Start runs. The onConnect listener below
		// handles connections made after this.
		if(remoteDevice.isConnected) {
			dataClient.InitSocket();
		}

		remoteDevice.onConnect.AddListener(onConnectListener = () => {
			remoteDevice.GetSDCardState((JLMessage msg) => {
				
			});
			dataClient.InitSocket();
		});

		remoteDevice.onError.AddListener(onErrorListener = (error) => {
			Debug.Log("Jie Li client onError: " + error);
		});

		// SD card state messages show a toast. When the card goes offline or reports any other
		// state, a running recording is stopped through OnRecordClick.
		remoteDevice.onReceive.AddListener(onReceiveListener = (msg) => {
			if(msg.name.Equals(JLCommon.CMD_SDCARD_STATE)) {
				if(msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE)) {
					ShowToast(I18n.Instance.s ("SDCardOnline"));
				} else if(msg.args[0].Equals(JLCommon.ARGS_SDCARD_OFFLINE)) {
					ShowToast(I18n.Instance.s ("SDCardOffline"));
					if(recording) {
						OnRecordClick(recordButton);
					}
				} else {
					ShowToast(I18n.Instance.s ("SDCardError"));
					if(recording) {
						OnRecordClick(recordButton);
					}
				}
			} else if(msg.name.Equals(JLCommon.CMD_APP_REQUEST_CONNECTION)) {
				if(msg.args[0].Equals(JLCommon.ARGS_DEVICE_HAS_TAKEN)) {
					// dialogShown lets repeated "device taken" messages add only one quit listener
					// and show only one dialog.
					if(!dialogShown) {
						dialogShown = true;
						GetComponent<NativeHelper>().onClickIndex.AddListener((index) => {
							Application.Quit();
						});
						GetComponent<NativeHelper>().ShowDialog(string.Empty, "设备被其他人占用", "退出");
					}
				}
			}
		});


		// If verification fails, a dialog opens, and any button in it quits the application.
		remoteDevice.onVerifyDevcie.AddListener(onVerifyListener = (isVerified) => {
			Debug.Log("验证回调");
			if(!isVerified) {
				NotificationCenter.Instance.Post("Message", "错误数据");
				GetComponent<NativeHelper>().onClickIndex.AddListener((index) => {
					Application.Quit();
				});
				GetComponent<NativeHelper>().ShowDialog (I18n.Instance.s ("Error"), I18n.Instance.s ("UnknownDevice"), I18n.Instance.s("Close"));
			} else {
				NotificationCenter.Instance.Post("Message", "正确数据");
			}
		});
		
		
		// If HD is not supported, the size button is hidden. Otherwise its label names the mode a
		// click would switch to, so VGA shows "720".
		rtPlayControl.onRTStreamOpened.AddListener(() => {
			if(!rtPlayControl.IsSupportHD) {
				sizeModeButton.gameObject.SetActive(false);
				NotificationCenter.Instance.Post("RtMessage", "Unsupport 720");
			} else {
				if(rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA)) {
					sizeModeButton.GetComponentInChildren<Text>().text = "720";
					NotificationCenter.Instance.Post("RtMessage", "VGA");
				} else {
					sizeModeButton.GetComponentInChildren<Text>().text = "VGA";
					NotificationCenter.Instance.Post("RtMessage", "720");
				}
			}
		});

		remoteDevice.SetIsSilence(true);

		rtPlayControl.isVoiceOpened = true;
		rtPlayControl.UpdateChanged();

		
		// A second onError listener, so every error both logs and recreates the client.
		remoteDevice.onError.AddListener(onErrorReconnectListener = (msg) => {
			remoteDevice.CreateClient();
		});

		NotificationCenter.Instance.RemoveObserver("RtMessage");
		// Any "RtMessage" post, such as the stream-mode posts above, is shown as a toast.
		NotificationCenter.Instance.AddObserver("RtMessage", (name, msg) => {
			ShowToast((string)msg);
		});

        // uiState has to be set before the property setters below run, because each of them writes
        // into it.
        uiState = FYDUIState.Instance;
        uiState.staticHeightMode = true;

		// Static height is forced on at every start, and the setter then sets the buttons and
		// sprites to match. GravityMode is assigned its own stored value only to apply its side
		// effects.
		StaticHeightMode = true;
        GravityMode = uiState.gravityMode;
		
		beingTurnOut = false;
		readyToTurnOut = false;

        // The pref is overwritten with 0 before it is read, so the speed always starts at index 0
        // (30%).
        PlayerPrefs.SetInt(FYDUIState.PREF_SPEED_INDEX, 0);
        speedIndex = PlayerPrefs.GetInt(FYDUIState.PREF_SPEED_INDEX, 0);

        //右手模式则布局反转下坐标轴
        if (uiState.rightHandMode) {
			// In right-hand mode the throttle and direction stick groups swap places and the ELE
			// seekbar's x position is mirrored.
			gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
			dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
			Vector2 pos = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
			ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-pos.x, pos.y);
        } else {
			gasJoystickGroup.GetComponent<RectTransform>().anchoredPosition = leftJoystickPostion;
			dirJoystickGroup.GetComponent<RectTransform>().anchoredPosition = rightJoystickPostion;
			Vector2 pos = ELESeekbar.GetComponent<RectTransform>().anchoredPosition;
			ELESeekbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, pos.y);
        }

        // Stored trims are restored only when auto-save is on.
        if (uiState.autoSaveParamters) {
            ELESeekbar.CurrentValue = uiState.ELESeekbarValue;
            AILSeekbar.CurrentValue = uiState.AILSeekbarValue;
            RUDDSeekbar.CurrentValue = uiState.RUDDSeekbarValue;
        }

        // Each change is saved when auto-save is on. The centre or either end plays the "middle"
        // sound and every other value plays the "turn" sound; with maxValue 10, the values 0, 10
        // and -10 play "middle".
        ELESeekbar.onValueChanged.AddListener((value) => {
            if (uiState.autoSaveParamters) {
                uiState.ELESeekbarValue = ELESeekbar.CurrentValue;
            }

            if(value == 0 || value == ELESeekbar.maxValue || value == -ELESeekbar.maxValue) {
                AudioManager.Instance.PlayMiddle();
            } else {
                AudioManager.Instance.PlayTurn();
            }
        });
        AILSeekbar.onValueChanged.AddListener((value) => {
            if (uiState.autoSaveParamters) {
                uiState.AILSeekbarValue = AILSeekbar.CurrentValue;
            }

            if (value == 0 || value == AILSeekbar.maxValue || value == -AILSeekbar.maxValue) {
                AudioManager.Instance.PlayMiddle();
            } else {
                AudioManager.Instance.PlayTurn();
            }
        });
        RUDDSeekbar.onValueChanged.AddListener((value) => {
            if (uiState.autoSaveParamters) {
                uiState.RUDDSeekbarValue = RUDDSeekbar.CurrentValue;
            }

            if (value == 0 || value == RUDDSeekbar.maxValue || value == -RUDDSeekbar.maxValue) {
                AudioManager.Instance.PlayMiddle();
            } else {
                AudioManager.Instance.PlayTurn();
            }
        });

        // The path mover's start, update and end events steer the right stick while drawing mode
        // is on.
        littleDrone.GetComponent<MoveOnPath>().onMoveStarted.AddListener(OnPathMoveStarted);
        littleDrone.GetComponent<MoveOnPath>().onMoveUpdate.AddListener(OnPathMoveUpdated);
        littleDrone.GetComponent<MoveOnPath>().onMoveEnded.AddListener(OnPathMoveEnded);

        if (uiState.rightHandMode) {
            // Drawing goes on the side that holds the direction stick, which is the right side in
            // left-hand layout.
            uiLineRenderer.rightAreaDraw = false;
        } else {
            uiLineRenderer.rightAreaDraw = true;
        }
        
        if(!drawingMode) {
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// The Chinese model is chosen for any of the three Chinese system languages, and English for
	/// every other language.
	/// </summary>
	void SetupPocketSphinx() {
		pocketSphinx = PocketSphinx.Instance;
		if(Application.systemLanguage == SystemLanguage.Chinese ||
		Application.systemLanguage == SystemLanguage.ChineseSimplified ||
		Application.systemLanguage == SystemLanguage.ChineseTraditional) {
			Debug.Log("使用中文语音识别");
			pocketSphinx.Setup("zh-ptm");
		} else {
			Debug.Log("使用英文语音识别");
			pocketSphinx.Setup("en");
		}
		
		pocketSphinx.onPartialResult.AddListener(OnSphinxPartialResult);
		pocketSphinx.onResult.AddListener(OnSphinxResult);
	}


	/// <summary>
	/// Stores the partial result in lowercase and restarts listening. OnSphinxResult acts only on a
	/// final result that equals this stored value.
	/// </summary>
	public void OnSphinxPartialResult(string result) {
		sphinxResult = result.ToLower();
		pocketSphinx.Stop();
		pocketSphinx.StartListening();
	}

	public void OnSphinxResult(string result) {
		result = result.ToLower();
		if(result.Equals(sphinxResult)) {
			Debug.Log("Result: " + result);
			ShowToast(result);

			// Branches are tested in order with Contains, and the first match wins. The longer
			// Chinese phrases already contain the shorter ones, so "起飞" alone decides the first
			// branch.
			if(result.Contains("起飞") || result.Contains("一键起飞") || result.Contains("take off")) {
				
				TakeOff();
			} else if(result.Contains("降落") || result.Contains("一键降落") || result.Contains("landing")) {
				Land();
			} else if(result.Contains("停止") || result.Contains("紧急停止") || result.Contains("stop")) {
				
				Stop();
			} else if(result.Contains("高一点") || result.Contains("higher")) {
				// Throttle is held at 0.5 for half a second. By Update's mapping, 0.5 becomes byte
				// 177.
				RunAction(() => {
					leftJoystick.InputVector = new Vector2(0.0f, 0.5f);
				}, () => {
					leftJoystick.InputVector = new Vector2(0.0f, 0.0f);
				}, 0.5f);
			} else if(result.Contains("低一点") || result.Contains("lower")) {
				RunAction(() => {
					leftJoystick.InputVector = new Vector2(0.0f, -0.5f);
				}, () => {
					leftJoystick.InputVector = new Vector2(0.0f, 0.0f);
				}, 0.5f);
			} else if(result.Contains("向前") || result.Contains("forward")) {
				// Direction commands hold the right stick at half deflection for one second and
				// then re-centre it.
				RunAction(() => {
					rightJoystick.InputVector = new Vector2(0.0f, 0.5f);
				}, () => {
					rightJoystick.InputVector = new Vector2(0.0f, 0.0f);
				}, 1.0f);
			} else if(result.Contains("向左") || result.Contains("left")) {
				RunAction(() => {
					rightJoystick.InputVector = new Vector2(-0.5f, 0.0f);
				}, () => {
					rightJoystick.InputVector = new Vector2(0.0f, 0.0f);
				}, 1.0f);
			} else if(result.Contains("向后") || result.Contains("backward")) {
				RunAction(() => {
					rightJoystick.InputVector = new Vector2(0.0f, -0.5f);
				}, () => {
					rightJoystick.InputVector = new Vector2(0.0f, 0.0f);
				}, 1.0f);
			} else if(result.Contains("向右") || result.Contains("right")) {
				RunAction(() => {
					rightJoystick.InputVector = new Vector2(0.5f, 0.0f);
				}, () => {
					rightJoystick.InputVector = new Vector2(0.0f, 0.0f);
				}, 1.0f);
			}
		}

		// Cleared after every final result, matched or not, so a stale partial cannot match a
		// later result.
		sphinxResult = string.Empty;
	}

	/// <summary>
	/// Runs action1 at once and action2 after waitBetween seconds of scaled game time. The voice
	/// commands rely on this to release the sticks.
	/// </summary>
	private  IEnumerator RunActionImpl(Action action1, Action action2, float waitBetween) {
		action1();
		yield return new WaitForSeconds(waitBetween);
		action2();
	}
	private void RunAction(Action action1, Action action2, float waitBetween) {
		StartCoroutine(RunActionImpl(action1, action2, waitBetween));
	}

	/// <summary>
	/// Saves the UI state, stops a running recording and closes the data socket.
	/// </summary>
	void OnDisable() {	
        uiState.Save();
		if(recording) {
			OnRecordClick(recordButton);
		}
		dataClient.CloseSocket();
    }

	/// <summary>
	/// The device and the recogniser outlive this scene, so this controller's listeners are taken
	/// off them when it goes.
	/// </summary>
	void OnDestroy() {
		remoteDevice.onTakePhoto.RemoveListener(onTakePhotoListener);
		remoteDevice.onRecordError.RemoveListener(OnRecordError);
		remoteDevice.onConnect.RemoveListener(onConnectListener);
		remoteDevice.onError.RemoveListener(onErrorListener);
		remoteDevice.onError.RemoveListener(onErrorReconnectListener);
		remoteDevice.onReceive.RemoveListener(onReceiveListener);
		remoteDevice.onVerifyDevcie.RemoveListener(onVerifyListener);
		pocketSphinx.onPartialResult.RemoveListener(OnSphinxPartialResult);
		pocketSphinx.onResult.RemoveListener(OnSphinxResult);
	}

	void FixedUpdate() {
		cost += Time.fixedDeltaTime;
        if (cost >= duration) {
			cost = 0.0f;
            if (remoteDevice != null && remoteDevice.isConnected && !pause) {
                // BitConverter gives text like "01-AB-FF"; splitting on '-' and joining with
                // spaces gives "01 AB FF".
                string[] strs = BitConverter.ToString(protocol.data).Split('-');
                string text = string.Join(" ", strs);
                dataClient.Send(text);

                // Moves to the next adjust slot once per sent packet; with three adjusts the slots
                // go 0, 1, 2, 0.
                protocol.currentAdjust = (protocol.currentAdjust + 1) % protocol.adjusts.Length;
            }
        }
    }

	// Update is called once per frame
	void Update() {
		if(GravityMode) {
			float x = Input.acceleration.x;
			float y = Input.acceleration.y;
			float z = Input.acceleration.z;
			Debug.Log("x: " + x + " y: " + y + " z: " + z);
			// Accelerometer x and y go in as the stick vector, each held within the stick's -1..1,
			// so a jolt past one g gives full deflection and no wrapped byte.
			rightJoystick.InputVector = new Vector2(Mathf.Clamp(x, -1.0f, 1.0f), Mathf.Clamp(y, -1.0f, 1.0f));
		}

		int min = 27;
		int max = 227;

		// Stick axes run -1..1 and map linearly onto bytes 27..227, so -1 gives 27, 0 gives 127
		// and 1 gives 227. A value outside -1..1 would give numbers beyond that range before the
		// byte cast.
		protocol.leftRight = (byte)((rightJoystick.Horizontal() + 1) / 2 * (max - min) + min);
		protocol.forwardBackward = (byte)((rightJoystick.Vertical() + 1) / 2 * (max - min) + min);
		protocol.upDown = (byte)((leftJoystick.Vertical() + 1) / 2 * (max - min) + min);
		protocol.rotate = (byte)((leftJoystick.Horizontal() + 1) / 2 * (max - min) + min);

		// Trims are offset by 16, so a trim of 0 sends 16 and a trim of -5 sends 11. Slots 0, 1
		// and 2 carry RUDD, ELE and AIL.
		protocol.adjusts[0] = uiState.RUDDSeekbarValue + 16;
		protocol.adjusts[1] = uiState.ELESeekbarValue + 16;
		protocol.adjusts[2] = uiState.AILSeekbarValue + 16;

        // Drawing mode is turned off whenever the controller is paused.
        if(pause && drawingMode) {
            OnDrawingModeButtonClick(drawingButton);
        }
	}


	IEnumerator StartTurnOut() {
		yield return null;
	}

	/// <summary>
	/// Every function command goes through this as a protocol function flag.
	/// </summary>
	private void AddFlag(int flag) {
		protocol.AddFunctionFlag(flag);
	}

    public override void TakeOff() {
		base.TakeOff();
        // Take-off and landing send the same flag.
        AddFlag(SYSAREN_Protocol.FLAG_LAND_OR_TAKE_OFF);
    }

    public override void Land() {
		base.Land();
        AddFlag(SYSAREN_Protocol.FLAG_LAND_OR_TAKE_OFF);
    }

    public override void TurnOut() {
		base.TurnOut();
		// While beingTurnOut is true, clicks are ignored. Otherwise each click flips readiness and
		// swaps the button sprite.
		if (beingTurnOut) {
			return;
		}
        readyToTurnOut = !readyToTurnOut;
        if (readyToTurnOut) {
            turnOutButton.GetComponent<Image>().sprite = openTurnOut;
        } else {
            turnOutButton.GetComponent<Image>().sprite = closeTurnOut;
        }
    }

    public override void Stop() {
		base.Stop();
        AddFlag(SYSAREN_Protocol.FLAG_STOP_OR_START);
    }

	public void ShowToast(string text) {
		Toast.ShowToast(text, 1.0f);
	}

	public void OnRecordError(int state, string text) {
		ShowToast("Record Error");
		Debug.Log("state " + state + " text " + text);
	}

	public override void OnPhotoClick(Button button) {
		base.OnPhotoClick(button);

		if(!remoteDevice.isConnected) {
			return;
		}

		// With the SD card online, the photo is taken on the card. Otherwise the count is reset
		// and the first of three photos is taken, and the onTakePhoto listener takes the other
		// two.
		if(remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE)) {
			remoteDevice.SDCardTakePhoto((msg) => {
				if(msg.args[0].Equals(JLCommon.ARGS_TAKE_PHOTO_SUCCESS)) {
					ShowToast("SD Take Photo");
				} else {
					ShowToast("Error："+ msg.args[1]);
				}
			});
			return;
		} else {
			photoTakenCount = 0;
			remoteDevice.TakePhoto();
		}
    }

	/// <summary>
	/// With the SD card online, card recording starts or stops according to its own state. In every
	/// case the no-card recording then toggles on remoteDevice.IsRecording, and the live stream is
	/// opened first if it is closed.
	/// </summary>
	public void VALLATRODeviceRecord(Button button) {
		if(remoteDevice.sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE)) {
			if(!remoteDevice.sdCardRecordState.Equals(JLCommon.ARGS_IN_RECORDING)) {
				remoteDevice.SDCardStartRecord((msg) => {
					if(msg.args[0].Equals(JLCommon.ARGS_START_RECORD_SUCCESS)) {
						ShowToast(I18n.Instance.s ("SDCardStartRecord"));
					} else {
						ShowToast("Error: " + msg.args[1]);
					}
				});
			} else {
				remoteDevice.SDCardStopRecord((msg) => {
					if(msg.args[0].Equals(JLCommon.ARGS_STOP_RECORD_SUCCESS)) {
						ShowToast(I18n.Instance.s ("SDCardStopRecord"));
					} else {
						ShowToast("Error: " + msg.args[1]);
					}
				});
			}
		}
        if (!remoteDevice.IsRecording) {
            if (!rtPlayControl.IsRTStreamOpened) {
				rtPlayControl.StartRTPlay();
			}
            remoteDevice.StartNoCardRecord();
			recording = true;
			ShowToast(I18n.Instance.s ("StartRecord"));
			recodingGroup.SetActive(true);
			recodingGroup.GetComponent<RecordGroup>().StartRecord();
        } else {
            remoteDevice.StopNoCardRecord();
			recording = false;
			ShowToast(I18n.Instance.s ("StopRecord"));
			recodingGroup.SetActive(false);
			recodingGroup.GetComponent<RecordGroup>().StopRecord();
        }
	}

    public override void OnRecordClick(Button button) {
		base.OnRecordClick(button);

		// Does nothing while the device is disconnected, so recording cannot be toggled.
		if(!remoteDevice.isConnected) {
			return;
		}
		VALLATRODeviceRecord(button);
    }

	public override void OnPreviewClick(Button button) {
        base.OnPreviewClick(button);

        // Toggles the live stream, and the sprite shows the new state.
        if (rtPlayControl.IsRTStreamOpened) {
			rtPlayControl.StopRTPlay();
            button.GetComponent<Image>().sprite = closePreviewSprite;
        } else {
			rtPlayControl.StartRTPlay();
            button.GetComponent<Image>().sprite = openPreviewSprite;
        }
    }

    /// <summary>
    /// Returns the first T on a descendant, skipping any T on com's own object, or null if no
    /// descendant has one. GetComponentsInChildren includes the object itself, which is why that
    /// check is needed.
    /// </summary>
    public T GetComponentInChild<T>(Component com) where T : Component {
        var list = com.GetComponentsInChildren<T>();
        foreach(var comp in list) {
            if(comp.gameObject != com.gameObject) {
                return comp;
            }
        }

        return null;
    }

    public override void OnStaticHeightClick(Button button) {
        StaticHeightMode = !StaticHeightMode;
    }
    public override void OnGravityClick(Button button) {
		GravityMode = !GravityMode;
    }

    public override void OnRevButtonClick(Button button) {
        rtPlayControl.reverse = !rtPlayControl.reverse;
    }

    public override void OnVRButtonClick(Button button) {
        Debug.Log("OnVRButtonClick");
        rtPlayControl.VRMode = !rtPlayControl.VRMode;
        vrMode = rtPlayControl.VRMode;

        // Entering VR hides the controls by clicking the show/hide button if they are visible,
        // then locks that button. Leaving VR unlocks it.
        if(vrMode) {
			if(isControlHide) {
				showHideButton.interactable = false;
			} else {
				showHideButton.onClick.Invoke();
				showHideButton.interactable = false;
			}
            
        } else {
            showHideButton.interactable = true;
        }
    }

    public override void OnNoHeadButtonClick(Button button) {
        Debug.Log("nohead");
        noHeadMode = !noHeadMode;
    }

    /// <summary>
    /// Adds the correction flag and zeroes all three trims, both on the seekbars and in uiState, so
    /// Update then sends 16 in every adjust slot.
    /// </summary>
    public override void OnGyroscopeButtonClick(Button button) {
        Debug.Log("陀螺仪校正");
        AddFlag(SYSAREN_Protocol.FLAG_CORRECTION);
        ELESeekbar.CurrentValue = 0;
        AILSeekbar.CurrentValue = 0;
        RUDDSeekbar.CurrentValue = 0;
        uiState.ELESeekbarValue = 0;
        uiState.AILSeekbarValue = 0;
        uiState.RUDDSeekbarValue = 0;
    }

    public override void OnSpeedButtonClick(Button button) {
        Debug.Log("speed button click");
        // Cycles the speed 0, 1, 2, 0.
        speedIndex = (speedIndex + 1) % 3;
    }

    /// <summary>
    /// Switches between VGA and 720P, then applies the change.
    /// </summary>
    public override void OnSizeModeButtonClick(Button button) {
        if(rtPlayControl.SizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA)) {
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_720P;
        } else {
            rtPlayControl.SizeMode = JLCommon.ARGS_RT_STREAM_VGA;
        }

        rtPlayControl.UpdateChanged();
    }

    public override void OnDrawingModeButtonClick(Button button) {
        drawingMode = !drawingMode;

        // Hides the direction stick unless the debug view is on, and stops it taking touches so
        // the drawing area gets them.
        if (drawingMode) {
            if (!App.showDebugView) {
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 0.0f;
            }
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = false;
            uiLineRenderer.gameObject.SetActive(true);
            littleDrone.gameObject.SetActive(true);
            button.GetComponent<Image>().sprite = openDrawingSprite;
        } else {
            if (!App.showDebugView) {
                dirJoystickGroup.GetComponent<CanvasGroup>().alpha = 1.0f;
            }
            // Leaving drawing mode gives touches back to the stick, re-centres it, clears the
            // drawn line and hides the drone.
            dirJoystickGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
            rightJoystick.InputVector = new Vector2(0.0f, 0.0f);
            uiLineRenderer.Reset();
            littleDrone.GetComponent<MoveOnPath>().Hide();
            uiLineRenderer.gameObject.SetActive(false);
            littleDrone.gameObject.SetActive(false);
            button.GetComponent<Image>().sprite = closeDrawingSprite;
        }
    }

    private void OnPathMoveStarted() {
        prePoint = Vector2.zero;
    }
    /// <summary>
    /// The first update only records the point. Each later one steers along the normalised step
    /// between consecutive points; from (100,100) to (100,130), dir is (0,1), which is full forward
    /// at scale 1. A point exactly at zero counts as no point.
    /// </summary>
    private void OnPathMoveUpdated(Vector2 point) {
        if(prePoint == Vector2.zero) {
            prePoint = point;
            return;
        }
        Vector2 dir = point - prePoint;
        dir = dir.normalized;

        rightJoystick.InputVector = dir * drawModeDirectionScale;
        prePoint = point;
    }
    private void OnPathMoveEnded() {
        rightJoystick.InputVector = new Vector2(0.0f, 0.0f);
    }

    public override void OnVoiceButtonClick(Button button) {
        // While listening, stops and shows the "open" sprite. Otherwise it starts listening, shows
        // the "close" sprite and shows the speech text for three seconds.
        if (pocketSphinx.isRecognizing) {
            pocketSphinx.Stop();
            button.GetComponent<Image>().sprite = openSpeechSprite;
        } else {
            pocketSphinx.StartListening();
            button.GetComponent<Image>().sprite = closeSpeechSprite;
            RunAction(() => {
				speechText.gameObject.SetActive(true);
            }, () => {
                speechText.gameObject.SetActive(false);
            }, 3.0f);
        }
    }

}
