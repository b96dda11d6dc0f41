/*
 * Fills the Text component on the same object with the translation for key. UpdateKey shows
 * another key instead, and Resetkey returns to key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string key;

    private string change_key_ = string.Empty;
    /// <summary>
    /// LocalizationManager must have run its own Start first; otherwise this shows the not-found
    /// text.
    /// </summary>
    void Start()
    {
        if (key == string.Empty)
        {
            return;
        }

        Text text_node = GetComponent<Text>();
        // A key set through UpdateKey before Start takes precedence over the key set in the
        // inspector.
        if (change_key_ != string.Empty)
        {
            text_node.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue(change_key_);
            return;
        }
        
        text_node.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue(key);
    }

    public void UpdateKey(string change_key)
    {
        Text text_node = GetComponent<Text>();
        if (null == text_node)
        {
            return;
        }

        change_key_ = change_key;
        text_node.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue(change_key);
    }

    public void Resetkey()
    {
        Text text_node = GetComponent<Text>();
        if (null == text_node)
        {
            return;
        }

        change_key_ = string.Empty;
        text_node.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue(key);
    }
}
