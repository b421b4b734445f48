/*
 * Animates this UI image along the path drawn by a UILineRenderer. When the line's path ends, the
 * points are made denser by inserting midpoints, and a coroutine steps the image through them,
 * raising start, per-point and end events. Paths of fewer than four points skip the animation.
 * Starting a new path stops any running animation. The image is transparent from Awake and is made
 * visible only while the coroutine walks the points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MoveOnPath : MonoBehaviour {
    public float moveInterval = 0.05f;
    public OnMoveStarted onMoveStarted;
    public OnMoveUpdate onMoveUpdate;
    public OnMoveEnded onMoveEnded;
    public UILineRenderer lineRender;
    /// <summary>
    /// Number of midpoint passes. Each pass turns n points into 2n-1, so 4 points become 7 with a
    /// value of 1 and 13 with a value of 2.
    /// </summary>
    public int pointScale = 1;
    public Coroutine moveCoroutine;

    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
        Hide();
    }

    public void Show()
    {
        image.color = new Color(255, 255, 255);
    }

    public void Hide()
    {
        image.color = new Color(255, 255, 255, 0f);
    }

    void Start () {
        lineRender.onPathEnded.AddListener(OnPathEnded);
        lineRender.onPathStarted.AddListener(OnPathStarted);
    }
	
    void Update () {
		
    }

    IEnumerator move(Vector2[] points)
    {
        // Waits half a second before showing, so the image and the start event lag behind the end
        // of the path.
        yield return new WaitForSeconds(0.5f);
        Show();

        if (onMoveStarted != null)
        {
            onMoveStarted.Invoke();
        }

        RectTransform transform = GetComponent<RectTransform>();
        for(var i = 0; i < points.Length; i++)
        {
            Vector2 pos = points[i];
            transform.anchoredPosition = pos;
            if (onMoveUpdate != null)
            {
                onMoveUpdate.Invoke(pos);
            }
            yield return new WaitForSeconds(moveInterval);
        }

        if (onMoveEnded != null) {
            onMoveEnded.Invoke();
        }
        Hide();
        // An animation stopped by OnPathStarted never reaches this line, so it skips the end
        // event, Hide and this line reset.
        lineRender.Reset();
    }

    private List<Vector2> insertPoints(List<Vector2> points)
    {
        List<Vector2> result = new List<Vector2>();
        result.Add(points[0]);
        for(int i = 1; i < points.Count; i++)
        {
            Vector2 startP = points[i - 1];
            Vector2 endP = points[i];
            Vector2 newP = new Vector2((startP.x + endP.x) / 2, (startP.y + endP.y) / 2);
            result.Add(newP);
            result.Add(endP);
        }
        return result;
    }

    public void OnPathEnded()
    {
        List<Vector2> points = lineRender.Points;

        // Paths of fewer than four points count as too short: no animation runs, but onMoveEnded
        // still fires.
        if (points.Count < 4)
        {
            Hide();
            if (onMoveEnded != null)
            {
                onMoveEnded.Invoke();
            }
            return;
        }

        for (int i = 0; i < pointScale; i++)
        {
            points = insertPoints(points);
        }

        Vector2[] realPoints = points.ToArray();

        moveCoroutine = StartCoroutine(move(realPoints));
    }

    public void OnPathStarted()
    {
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }
    }

    [System.Serializable]
    public class OnMoveStarted : UnityEvent { }

    [System.Serializable]
    public class OnMoveUpdate : UnityEvent<Vector2> { }

    [System.Serializable]
    public class OnMoveEnded : UnityEvent { }
}
