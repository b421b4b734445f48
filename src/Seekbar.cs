/*
 * A stepped slider. Each press on the left half lowers CurrentValue by one and each press on the
 * right half raises it, clamped to -maxValue..maxValue. It then moves the knob and fires
 * onValueChanged with the new value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class Seekbar : MonoBehaviour, IPointerDownHandler 
{
    [Serializable]
    public class OnValueChanged : UnityEngine.Events.UnityEvent<int> { } 
    public OnValueChanged onValueChanged;

    /// <summary>
    /// Setting through the property moves the knob, while writing the public field directly does
    /// not move it until UpdatePosition runs.
    /// </summary>
    public int CurrentValue
    {
        get
        {
            return currentValue;
        }
        set
        {
            currentValue = value;
            UpdatePosition();
        }
    }

    public int maxValue = 10;
    public int currentValue;
    public RectTransform knob;

    // Use this for initialization
    void Start () 
	{
        UpdatePosition();
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 localPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out localPosition))
        {
            Debug.Log("x: " + localPosition.x + " y: " + localPosition.y);
            // Local x is measured from the pivot, so the split at zero is the visual centre only
            // when the pivot is centred horizontally.
            if (localPosition.x < 0)
            {
                CurrentValue--;
                if (CurrentValue < -maxValue)
                {
                    CurrentValue = -maxValue;
                }
                
            }
            else
            {
                CurrentValue++;
                if (CurrentValue > maxValue)
                {
                    CurrentValue = maxValue;
                }
            }
            Debug.Log("value: " + CurrentValue);
            if (onValueChanged != null)
            {
                onValueChanged.Invoke(CurrentValue);
            } 
        }
    }

    private void UpdatePosition()
    {
        RectTransform rt = GetComponent<RectTransform>();
        float width = rt.rect.width;
        // The half-width is split into maxValue steps. A width of 200 with maxValue 10 gives 10
        // per step, so a value of -3 puts the knob at x -30. maxValue must be non-zero.
        float delta = width / 2 / maxValue;
        Debug.Log("delta: " + delta);
        float x = delta * currentValue;
        knob.anchoredPosition = new Vector2(x, knob.anchoredPosition.y);
        
    }
}
