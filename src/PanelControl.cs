/*
 * Base class for a panel whose content is the first child of this object. Open and Close keep
 * isOpen and call GameManager.SetPanelTree, while Activate and Deactivate only show or hide the
 * child. When isFramerateSensitive is set, Activate and Deactivate also switch the frame rate.
 * Subclasses override Activate, Deactivate and EscapePressed.
 */
using System.Collections;
using UnityEngine;

public class PanelControl : MonoBehaviour
{
    public bool initializeOnStart;

    [HideInInspector]
    public GameObject panel;
    public bool isOpen;
    public bool isFramerateSensitive;

    private void Awake()
    {
        // The content is taken by index, so it must be the first child.
        panel = transform.GetChild(0).gameObject;
        panel.SetActive(false);

        if (initializeOnStart)
        {
            StartCoroutine(InitializeSettings());
        }
    }

    public virtual void OnOrientationChanged() {

    }

    private IEnumerator InitializeSettings()
    {
        // Turns the content on for 0.2 s while the group is fully transparent, so its children get
        // their first activation unseen before it is hidden again.
        this.GetComponent<CanvasGroup>().alpha = 0.0f;
        panel.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        panel.SetActive(false);
        this.GetComponent<CanvasGroup>().alpha = 1.0f;
    }
    
    public void Open()
    {
        // On the first Open the panel goes through SetPanelTree only if its content is hidden;
        // calling Open again while already open just shows it.
        if (!isOpen)
        {
            isOpen = true;
            if (!panel.activeSelf)
                GameManager.instance.SetPanelTree(true, this);
        }
        else
        {
            Activate();
        }
    }

    public virtual void Activate()
    {
        panel.SetActive(true);
        if (isFramerateSensitive)
        {
            GameManager.instance.SwitchOnGoodFramerate();
        }
    }

    public virtual void Deactivate()
    {
        if (isFramerateSensitive)
        {
            // Resets the rate to Const.defaultFramerate, undoing the SwitchOnGoodFramerate call
            // made in Activate.
            Application.targetFrameRate = Const.defaultFramerate;
        }
        panel.SetActive(false);
    }
    
    public void Close()
    {
        isOpen = false;
        Deactivate();
        GameManager.instance.SetPanelTree(false, this);
    }

    public virtual void EscapePressed()
    {
        Close();
    }

    public bool isActive()
    {
        if (panel.activeSelf)
        {
            return true;
        }
        return false;
    }
}
