/*
 * Loads a word list from the embedded BadWords.json on Awake and publishes itself as the static
 * instance. Filter masks each case-insensitive match of each word, even inside longer words, with
 * as many asterisks: with the word "ell", "Hello" becomes "H***o".
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Masks the words listed in BadWords.json with '*', ignoring case.
/// </summary>
public class BadWordFilter : MonoBehaviour
{
    public static BadWordFilter instance;

    [System.Serializable]
    class WordList
    {
        public string[] words;
    }

    string[] words;

    void Awake()
    {
        instance = this;
        using (StreamReader reader = new StreamReader(typeof(BadWordFilter).Assembly.GetManifestResourceStream("BadWords.json")))
        {
            words = JsonUtility.FromJson<WordList>(reader.ReadToEnd()).words;
        }
    }

    public string Filter(string text)
    {
        foreach (string word in words)
        {
            text = Regex.Replace(text, Regex.Escape(word), m => new string('*', m.Length), RegexOptions.IgnoreCase);
        }
        return text;
    }
}
