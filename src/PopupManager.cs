/*
 * A shared popup layer that persists across scenes. Awake stores the single instance and wires Yes
 * and No to Answer, and the static calls show a message popup, a timed unlock banner or a black
 * backdrop. ShowPopup holds its callback until a button is pressed; Answer then hides the popup
 * and passes the choice on.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
    static PopupManager instance;

    public GameObject blackBackground;
    public GameObject popup;
    public Text popupText;
    public Button yesButton;
    public Button noButton;
    public GameObject unlockPopup;
    public Text unlockText;

    Action<bool> answer;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        yesButton.onClick.AddListener(() => { Answer(true); });
        noButton.onClick.AddListener(() => { Answer(false); });
    }

    public static void ShowBlackBackground(Action then)
    {
        instance.blackBackground.SetActive(true);
        // The callback runs at once, in the same call, right after the backdrop appears.
        then();
    }

    public static void HideBlackBackground()
    {
        instance.blackBackground.SetActive(false);
    }

    public static void ShowPopup(string message, bool question, Action<bool> answer)
    {
        instance.popupText.text = message;
        // A popup that is not a question hides No, so it can only be answered with true.
        instance.noButton.gameObject.SetActive(question);
        // A second ShowPopup before an answer replaces the earlier callback.
        instance.answer = answer;
        instance.popup.SetActive(true);
    }

    public static void ShowUnlockPopup(string message)
    {
        instance.unlockText.text = message;
        instance.StartCoroutine(instance.ShowUnlock());
    }

    IEnumerator ShowUnlock()
    {
        unlockPopup.SetActive(true);
        // Uses real time, so the banner stays for 2 seconds even while game time is stopped.
        yield return new WaitForSecondsRealtime(2f);
        unlockPopup.SetActive(false);
    }

    void Answer(bool yes)
    {
        popup.SetActive(false);
        answer(yes);
    }
}
