/*
 * Shows the localized version label followed by Application.version once, at start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Version : MonoBehaviour
{
    void Start()
    {
        GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("mm_version") + " " + Application.version;
    }
}
