/*
 * Picks a display language and serves translated strings by key. Start uses the saved
 * language_type value, or falls back to the system language (Korean or Japanese, else English),
 * then loads the LocalizationData JSON into a table of three strings per key. GetLocalizedValue
 * returns "Localized text not found" until loading has finished or when the key is absent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LocalizationManager : MonoSingleton<LocalizationManager>
{
    /// <summary>
    /// The order here is the index into each key's string array: Korea 0, English 1, Japan 2,
    /// matching the array built in LoadLocalizedText.
    /// </summary>
    enum Localization_Type
    {
        Korea,
        English,
        Japan,
        None
    }
    
    private Dictionary<string, string[]> localized_text_;
	private int current_localization_value_;
    private string missing_text_string_ = "Localized text not found";
    public bool Is_Ready_ { get; private set; }
    // Use this for initialization
    void Start () {
        // The key list is assigned before the GetInt call that reads through it.
        EncryptedPlayerPrefs.keys = new string[5]{ "PREFS_KEY_PLACEHOLDER_1", "PREFS_KEY_PLACEHOLDER_2", "PREFS_KEY_PLACEHOLDER_3", "PREFS_KEY_PLACEHOLDER_4", "PREFS_KEY_PLACEHOLDER_5" };
        current_localization_value_ = EncryptedPlayerPrefs.GetInt("language_type", -1);
        // -1 is the default when nothing is saved; only then is the system language consulted.
        if (current_localization_value_ <= -1)
        {
            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                current_localization_value_ = (int)Localization_Type.Korea;
            }
            else if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                current_localization_value_ = (int)Localization_Type.Japan;
            }

            else
                current_localization_value_ = (int)Localization_Type.English;
        }

        Is_Ready_ = false;
        StartCoroutine("LoadLocalizedData");
    }

    /// <summary>
    /// LoadLocalizedText runs in full when the coroutine is first entered; yielding its bool result
    /// only waits one frame.
    /// </summary>
    IEnumerator LoadLocalizedData()
    {
        yield return LoadLocalizedText();
    }

    public bool LoadLocalizedText ()
    {
		localized_text_ = new Dictionary<string, string[]>();

        TextAsset json_file = Resources.Load("Data/LocalizationData") as TextAsset;
        if (null == json_file)
        {
            return false;
        }

		LocalizationData data = JsonUtility.FromJson<LocalizationData>(json_file.text);

		for(int i = 0 ; i<data.items_.Length; ++i)
		{
            // Data strings hold a literal backslash-n, which is turned into a real newline here.
            string[] localized_items = new string[3]{ data.items_[i].korea_.Replace("\\n", "\n"),
                data.items_[i].english_.Replace("\\n", "\n"),
                data.items_[i].japan_.Replace("\\n", "\n")};
			// Add throws on a repeated key, so the JSON keys must be unique.
			localized_text_.Add(data.items_[i].key_, localized_items);
		}

		Is_Ready_ = true;
        return true;
    }

    public string GetLocalizedValue (string key)
    {
		string result = missing_text_string_;

		if (!Is_Ready_ || null == localized_text_)
		{
			Debug.LogWarning("Invalide localize key : " + key);
			return result;
		}
		if(localized_text_.ContainsKey(key))
		{
			result = localized_text_[key][current_localization_value_];
		}

		return result;
    }

	/// <summary>
	/// The caller picks the language index directly (0 to 2), ignoring the saved choice.
	/// </summary>
	public string GetLocalizedValue (string key, int localization)
	{
		string result = missing_text_string_;

		if (!Is_Ready_ || null == localized_text_)
		{
			return result;
		}
		if(localized_text_.ContainsKey(key))
		{
			result = localized_text_[key][localization];
		}

		return result;
	}
}
