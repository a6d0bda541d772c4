/*
 * Waiting screen for multiplayer steps. Show or SetWaitingOpponents sets the message, and Activate
 * writes it into the Text. When animation is on, Activate also starts a once-per-second tick that
 * appends dots under the message. Cancelling hides the exit confirmation and the end-game message,
 * stops the tick and tells ClientManager to cancel; the start button sends a start request.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelWaiting : PanelControl
{
    public Text text;
    public Button btnStart;
    private bool showWaitingAnimation;
    private string message;
    private string waitString;

    private void Start()
    {
        btnStart.onClick.AddListener(OnButtonStartClick);
    }

    public void Show(int msgId, bool _showWaitingAnimation)
    {
        showWaitingAnimation = _showWaitingAnimation;
        
        // Ids 0 to 6 pick a localized message; any other id keeps the previous message.
        if (msgId == 0)
        {
            message = LocalizationManager.instance.GetLocalizedValue("lbw_creatingtable");
        }
        else if (msgId == 1)
        {
            message = LocalizationManager.instance.GetLocalizedValue("lbw_connecttable");
        }
        else if (msgId == 2)
        {
            message = LocalizationManager.instance.GetLocalizedValue("lbw_connectionloss");
        }
        else if (msgId == 3)
        {
            message = LocalizationManager.instance.GetLocalizedValue("lbw_wrongversion");
        }
        else if (msgId == 4)
        {
            message = LocalizationManager.instance.GetLocalizedValue("lbw_connectserver");
        }
        else if (msgId == 5)
        {
            message = LocalizationManager.instance.GetLocalizedValue("lbw_connectionfailed");
        }
        else if (msgId == 6)
        {
            message = LocalizationManager.instance.GetLocalizedValue("lbw_joinerror");
        }

        Activate();

        
    }

    public void SetWaitingOpponents(int activePlayers, int nPlayers)
    {
        // Only sets the message and turns animation on; a running tick shows the new count on its
        // next call, otherwise it appears at the next Activate.
        message = LocalizationManager.instance.GetLocalizedValue("lbw_waitforopponents") + "\n" + activePlayers + "/" + nPlayers;
        showWaitingAnimation = true;
   }

    public override void Activate()
    {
        panel.SetActive(true);
        text.text = message;
        waitString = string.Empty;
        // Stops any earlier repeating tick so two never run at once and the dot count starts over.
        CancelInvoke();

        if (showWaitingAnimation)
        {
            InvokeRepeating("WaitingAnimation", 0.0f, 1.0f);
        }
    }

    public override void Deactivate()
    {
        CancelInvoke();
        // Every deactivation hides the start button, so ShowStartButton must turn it on again
        // after the next Activate.
        btnStart.gameObject.SetActive(false);
        panel.SetActive(false);
    }

    private void WaitingAnimation()
    {
        waitString += ".";

        // The dots grow from one to five and the sixth tick clears them, so the line cycles
        // through six states.
        if (waitString.Length > 5)
            waitString = string.Empty;
        
        text.text = message + "\n" + waitString;
    }

    public void OnButtonCancelClick()
    {
        GameManager.instance.exitConfirmationPanel.SetActive(false);
        GameManager.instance.msgEndGame.Hide();
        Deactivate();
        ClientManager.instance.CancelWaiting();
    }
    
    public override void EscapePressed()
    {
        OnButtonCancelClick();
    }

    public void ShowStartButton(bool isEnable)
    {
        btnStart.gameObject.SetActive(isEnable);
    }

    public void OnButtonStartClick()
    {
        ClientManager.instance.SendStartCustomGame();
    }
}
