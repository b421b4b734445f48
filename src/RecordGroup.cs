/*
 * Runs the recording indicator. StartRecord launches two coroutines: one fades image in and out
 * every half second, and one writes the elapsed time as mm:ss once a second. StopRecord stops
 * both.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RecordGroup : MonoBehaviour
{
    public Image image;
    public Text text;
    private Coroutine flashAnimation;
    private Coroutine updateTime;

    void Start ()
    {
	}
	
	void Update ()
    {
	}

    IEnumerator FlashDot()
    {
        bool up = false;
        float duration = 0.5f;
        while (true)
        {
            if (up)
            {
                image.CrossFadeAlpha(1, duration, false);
            }
            else
            {
                image.CrossFadeAlpha(0, duration, false);
            }
            yield return new WaitForSeconds(duration);
            up = !up;
        }
    }

    IEnumerator UpdateTime()
    {
        float start = Time.time;
        float used = 0;
        while (true)
        {
            used = Time.time - start;
            // At 125.7 seconds mm is 2 and ss is 5, shown as 02:05. Minutes are not capped at 59.
            int mm = (int)(used / 60);
            int ss = (int)used % 60;
            string mmText = mm > 9 ? string.Empty + mm: "0" + mm;
            string ssText = ss > 9 ? string.Empty + ss : "0" + ss;
            text.text = mmText + ":" + ssText;
            yield return new WaitForSeconds(1);
        }
    }

    public void StartRecord()
    {
        flashAnimation = StartCoroutine(FlashDot());
        updateTime = StartCoroutine(UpdateTime());
    }

    /// <summary>
    /// Only the coroutines from the last StartRecord are stopped, so each StartRecord should be
    /// paired with one StopRecord.
    /// </summary>
    public void StopRecord()
    {
        StopCoroutine(flashAnimation);
        StopCoroutine(updateTime);
    }
}
