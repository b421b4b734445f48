/*
 * Places grid items into a scroll content rect. It computes a square cell size from the width and
 * grows the content height to fit each placed item.
 */
using UnityEngine;

public class TableLayoutManager : MonoBehaviour {

	public int columnNumber = 4;

	public float columnSpacing = 10;

	public RectTransform scrollContent;

	public void SetPosition(RectTransform rectTransform, int index) {
		int x = index % columnNumber;
		int y = index / columnNumber;


		Debug.Log("scrollContent " + Screen.width);
		// Width minus spacing on both outer edges and between columns; e.g. 450 wide, 4 columns,
		// spacing 10: (450-50)/4=100.
		float itemWidth = (scrollContent.rect.width - columnSpacing * (columnNumber + 1)) / columnNumber;
		Debug.Log("width: " + itemWidth);

		rectTransform.sizeDelta = new Vector2 (itemWidth, itemWidth);


		float newX = x * itemWidth + (x + 1) * columnSpacing;
		float newY = y * itemWidth + (y + 1) * columnSpacing;

		Debug.Log ("row: " + y + " column: " + x + " x= " + newX + " y= " + newY);

		// Y is negated so later rows sit lower.
		rectTransform.anchoredPosition = new Vector2(newX, - newY);

		rectTransform.localScale = new Vector3 (1, 1, 1);

		if (newY + itemWidth + columnSpacing > scrollContent.sizeDelta.y)
		{
			scrollContent.sizeDelta = new Vector2 (scrollContent.sizeDelta.x, newY + itemWidth + columnSpacing);
		}

	}
}
