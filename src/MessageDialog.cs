/*
 * Shows a single on-screen message dialog through a static instance. One-argument messages that
 * arrive while it is open wait in a list, and Hide shows them first-in first-out.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MessageDialog : MonoBehaviour {
    public static MessageDialog Instance { get; set; }
    public TextMeshProUGUI text, title;
    [SerializeField]
    private AudioClip notifySFX;
    private bool isShowing;
    private List<string> queueMessage = new List<string>();

    private void Awake()
    {
        Instance = this;
        transform.localScale = Vector3.one;
        gameObject.SetActive(false);
    }

    public void ShowMessage(string message)
    {
        if(isShowing)
        {
            queueMessage.Add(message);
            return;
        }
        SFXPlayer.Instance.PlaySFX(notifySFX,1);
        isShowing = true;
        gameObject.SetActive(true);
        text.text = message;
    }

    /// <summary>
    /// Unlike the one-argument form, this overwrites whatever is shown, never queues and plays no
    /// sound.
    /// </summary>
    public void ShowMessage(string title, string message)
    {
        isShowing = true;
        gameObject.SetActive(true);
        text.text = message;
        this.title.text = title;
    }

    public void ShowMessagePause(string message)
    {
        gameObject.SetActive(true);
        text.text = message;
        Invoke("Pause",0.4f);
    }

    private void Pause()
    {
        Time.timeScale = 0;
    }

    public void Hide()
    {
        // Always restores time scale, undoing the freeze from ShowMessagePause, or cancels that
        // freeze if it is still to come.
        CancelInvoke("Pause");
        Time.timeScale = 1;
        isShowing = false;
        gameObject.SetActive(false);

        // isShowing is already false here, so ShowMessage displays the oldest entry instead of
        // queueing it again; with B and C waiting, B shows and C stays queued.
        if(queueMessage.Count != 0)
        {
            ShowMessage(queueMessage[0]);
            queueMessage.RemoveAt(0);
        }
    }
}
