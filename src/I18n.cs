/*
 * Looks up short UI texts by key in a table of Chinese and English pairs. The language is chosen
 * from Application.systemLanguage on every call, so a change applies to the next lookup.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts in Chinese or English, chosen by the system language.
/// </summary>
public class I18n {
	private static I18n instance;

	/// <summary>
	/// Each entry holds the Chinese text first and the English text second.
	/// </summary>
	private Dictionary<string, string[]> texts = new Dictionary<string, string[]> {
		{ "SDCardOnline", new string[] { "SD卡在线", "SD card online" } },
		{ "SDCardOffline", new string[] { "SD卡不在线", "SD card offline" } },
		{ "SDCardError", new string[] { "SD卡错误", "SD card error" } },
		{ "Error", new string[] { "错误", "Error" } },
		{ "UnknownDevice", new string[] { "未知设备", "Unknown device" } },
		{ "Close", new string[] { "关闭", "Close" } },
		{ "StartRecord", new string[] { "开始录像", "Start recording" } },
		{ "StopRecord", new string[] { "停止录像", "Stop recording" } },
		{ "SDCardStartRecord", new string[] { "SD卡开始录像", "SD card recording started" } },
		{ "SDCardStopRecord", new string[] { "SD卡停止录像", "SD card recording stopped" } },
		{ "Reset successful", new string[] { "重置成功", "Reset successful" } },
	};

	public static I18n Instance {
		get {
			if (instance == null) {
				instance = new I18n();
			}
			return instance;
		}
	}

	/// <summary>
	/// An unknown key is returned as it is.
	/// </summary>
	public string s(string key) {
		string[] text;
		if (!texts.TryGetValue(key, out text)) {
			return key;
		}
		SystemLanguage language = Application.systemLanguage;
		bool chinese = language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional;
		// Any of the three Chinese system languages picks index 0, and every other language picks
		// index 1. Host sets ChineseSimplified for "zh", so every known key then returns its
		// Chinese entry.
		return chinese ? text[0] : text[1];
	}
}
