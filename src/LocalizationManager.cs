/*
 * Loads a JSON table of terms at startup and returns translated strings by key. Awake keeps the
 * first instance as the shared static one and picks the Russian column when the system language is
 * Russian, English otherwise. LoadLocalizedText fills a dictionary from the assigned TextAsset,
 * and GetLocalizedValue reads from that dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class LocalizationData
{
    public LocalizationItem[] terms;
}

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string english;
    public string russian;
}

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;
    
    public TextAsset file;

    private Dictionary<string, string> localizedText;
    private string missingTextString = "Localized text not found";

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            LoadLocalizedText("ru");
        }
        else
        {
            LoadLocalizedText("en");
        }
    }

    /// <summary>
    /// With no file assigned the dictionary stays empty, so every later lookup returns the
    /// placeholder text; a key repeated in the JSON makes Dictionary.Add throw.
    /// </summary>
    private void LoadLocalizedText(string language)
    {
        string dataAsJson = file != null ? file.ToString() : string.Empty;
        localizedText = new Dictionary<string, string>();

        if (file != null)
        {
            var loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

            for (int i = 0; i < loadedData.terms.Length; i++)
            {
                if (language == "ru")
                {
                    localizedText.Add(loadedData.terms[i].key, loadedData.terms[i].russian);
                }
                else
                {
                    localizedText.Add(loadedData.terms[i].key, loadedData.terms[i].english);
                } 
            }
        }
    }

    public string GetLocalizedValue(string key)
    {
        // An unknown key is logged and answered with the placeholder text rather than null or an
        // exception.
        string result = missingTextString;
        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }
        else
        {
            Debug.Log(missingTextString + " " + key);
        }

        return result;
    }
}
