// Stand-in for the LeanTween asset (third-party): textColor tweens a Text's colour frame by frame.
// A new tween on the same object replaces the one running there.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween : MonoBehaviour
{
	class Tween
	{
		public Text text;
		public Color from, to;
		public float time, elapsed;
	}

	static LeanTween runner;
	readonly List<Tween> tweens = new List<Tween>();

	public static void textColor(RectTransform rectTransform, Color to, float time)
	{
		if (runner == null)
		{
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<LeanTween>();
		}
		Text text = rectTransform.GetComponent<Text>();
		runner.tweens.RemoveAll(t => t.text == text);
		runner.tweens.Add(new Tween { text = text, from = text.color, to = to, time = time });
	}

	void Update()
	{
		foreach (Tween t in tweens.ToArray())
		{
			t.elapsed += Time.deltaTime;
			if (t.text) t.text.color = Color.Lerp(t.from, t.to, t.time > 0 ? t.elapsed / t.time : 1);
			if (t.elapsed >= t.time || !t.text) tweens.Remove(t);
		}
	}
}
