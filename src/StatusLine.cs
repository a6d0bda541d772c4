/*
 * Status message strip with a CanvasGroup fade. Show sets the text and fades in, optionally hiding
 * again after two seconds, and Hide fades out. The object stays active at alpha 0 after a hide.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StatusLine : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    public bool isChangeColor;
    private float target;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Show(bool isAutohide, string text)
    {
        GetComponentInChildren<Text>().text = text;
        isChangeColor = true;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        target = 1.0f;

        // A new message drops the timer of an earlier one.
        StopAllCoroutines();
        if (isAutohide)
        {
            StartCoroutine(AutoHide());
        }
    }

    IEnumerator AutoHide()
    {
        // Runs only if no newer Show has stopped it within the two seconds.
        yield return new WaitForSeconds(2.0f);
        Hide();
    }

    public void Hide()
    {
        isChangeColor = true;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        target = 0.0f;
    }

    void Update()
    {
        if (isChangeColor)
        {
            // Each frame covers 5 × deltaTime of the gap, and alpha snaps to the target once
            // within 0.05.
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, target, 5 * Time.deltaTime);

            if (Mathf.Abs(target - canvasGroup.alpha) < 0.05)
            {
                isChangeColor = false;
                canvasGroup.alpha = target;
            }
        }
    }
}
