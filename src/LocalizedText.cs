/*
 * Fills the sibling Text component from the localization table once, in Start, using key or, when
 * key is empty, the GameObject's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string key;

    void Start()
    {
        Text text = GetComponent<Text>();
        // These two terms contain the Key.anyNext and Key.wildcard tokens, which are replaced here
        // by their own translations.
        if(key == "r_restrictions" || key == "r_priority")
        {
            string value = LocalizationManager.instance.GetLocalizedValue(key);
            value = value.Replace(Key.anyNext, LocalizationManager.instance.GetLocalizedValue(Key.anyNext));
            value = value.Replace(Key.wildcard, LocalizationManager.instance.GetLocalizedValue(Key.wildcard));
            text.text = value;
        }
        else if(string.IsNullOrEmpty(key))
        {
            text.text = LocalizationManager.instance.GetLocalizedValue(name);
        }
        else
        {
            text.text = LocalizationManager.instance.GetLocalizedValue(key);
        }
    }
}
