/*
 * Fades a CanvasGroup in or out: Show and Hide only set the target alpha and the input flags, and
 * Update eases alpha toward that target each frame.
 */
using UnityEngine;

public class MessageControl : MonoBehaviour
{
    // Properties
    [Header("Properties")]
    public CanvasGroup canvasGroup;
    public bool isChangeColor;
    private float target;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);

        isChangeColor = true;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        target = 1.0f;
    }

    public virtual void Hide()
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
            // Each frame covers 5 × deltaTime of the remaining gap, about 8% at 60 fps, so a fade
            // from 0 to 1 takes roughly half a second before the snap below.
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, target, 5 * Time.deltaTime);

            if (Mathf.Abs(target - canvasGroup.alpha) < 0.05)
            {
                isChangeColor = false;
                canvasGroup.alpha = target;
                // The object is switched off only when a fade-out finishes, so the fade stays
                // visible; Show reactivates the object first.
                if (target == 0.0f)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
