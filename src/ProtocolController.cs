/*
 * Base class for the flight-control screen. It holds Inspector references to the control buttons,
 * seekbars, joystick groups and paired open/close sprites, plus shared mode flags, and it exposes
 * a virtual handler for each control. The base handlers only log or do nothing. A subclass
 * overrides the ones its device supports and calls base where it wants the log line.
 */
using UnityEngine;
using UnityEngine.UI;


public class ProtocolController : MonoBehaviour
{
    public Button recordButton;
    public Button showHideButton;
    public Button landButton;
    public Button turnOutButton;
    public Button takeOffButton;
    public Button stopButton;
    public Button revButton;
    public Button vrButton;
    public Button noHeadButton;
    public Button gyroscopeButton;
    public Button speedButton;
    public Button gravityButton;
    public Button staticHeightButton;
    public Seekbar AILSeekbar;
    public Seekbar ELESeekbar;
    public Seekbar RUDDSeekbar;
    public Button sizeModeButton;
    public Button voiceButton;
    public Button drawingButton;
    public Text speechText;
    public GameObject gasJoystickGroup;
    public GameObject dirJoystickGroup;
    /// <summary>
    /// Sprites come in open/close pairs, and a handler swaps the button's image to the one for the
    /// new state, as the preview override does with these two.
    /// </summary>
    public Sprite openPreviewSprite;
    public Sprite closePreviewSprite;
    public Sprite openStaticHeightSprite;
    public Sprite closeStaticHeightSprite;
    public Sprite openGravitySprite;
    public Sprite closeGravitySprite;
    public Sprite openTurnOut;
    public Sprite closeTurnOut;
    public Sprite openNoHeadSprite;
    public Sprite closeNoHeadSprite;
    public Sprite openGyroscopeSprite;
    public Sprite closeGyroscopeSprite;
    public Sprite openDrawingSprite;
    public Sprite closeDrawingSprite;
    public Sprite openSpeechSprite;
    public Sprite closeSpeechSprite;
    public CustomDataClient dataClient;
    public UILineRenderer uiLineRenderer;
    public Image littleDrone;
    /// <summary>
    /// Realtek_SYSAREN_Controller reads this on every send tick; while it is true, no control
    /// packet is posted.
    /// </summary>
    public bool pause;
    public bool vrMode;
    public bool drawingMode;

    /// <summary>
    /// Each handler receives the clicked Button so that an override can change that button's
    /// sprite; this base version only logs the call.
    /// </summary>
    public virtual void OnPhotoClick(Button button)
    {
        Debug.Log("OnPhotoClick");
    }

    public virtual void OnRecordClick(Button button)
    {
        Debug.Log("OnRecordClick");
    }

    public virtual void OnPreviewClick(Button button)
    {
        Debug.Log("OnPreviewClick");
    }

    public virtual void TakeOff()
    {
        Debug.Log("TakeOff");
    }

    public virtual void Land()
    {
        Debug.Log("Land");
    }

    public virtual void TurnOut()
    {
        Debug.Log("TurnOut");
    }

    public virtual void Stop()
    {
        Debug.Log("Stop");
    }

    public virtual void OnStaticHeightClick(Button button)
    {
        Debug.Log("OnStaticHeightClick");
    }

    public virtual void OnGravityClick(Button button)
    {
        Debug.Log("OnGravityClick");
    }

    /// <summary>
    /// From here on the base handlers are empty, so clicking a control that no subclass overrides
    /// has no effect at all, not even a log line.
    /// </summary>
    public virtual void OnRevButtonClick(Button button)
    {
        
    }

    public virtual void OnVRButtonClick(Button button)
    {
        
    }

    public virtual void OnNoHeadButtonClick(Button button)
    {
        
    }

    public virtual void OnGyroscopeButtonClick(Button button)
    {
        
    }

    public virtual void OnSpeedButtonClick(Button button)
    {
        
    }

    public virtual void OnSizeModeButtonClick(Button button)
    {
        
    }

    public virtual void OnDrawingModeButtonClick(Button button)
    {
        
    }

    public virtual void OnVoiceButtonClick(Button button)
    {
        
    }

	
}
