/*
 * Runs a general message popup with a title, content, optional ad text and one of several button
 * layouts. OpenPopup sets the texts and hides every button, then shows only the buttons for the
 * requested Popup_Button_Type and labels them from localization keys. It finishes with a
 * fade-and-scale intro and shows the backdrop. Callers put a ButtonClickedEvent in ad_onclicked_.
 * Each click handler hides the popup and then calls that event with true or false, while HidePopup
 * resets the labels and drops the event.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NormalPopup : MonoBehaviour
{
    public Text text_title_;
    public Text text_content_;
    public Text text_ad_;

    public LocalizedText text_yes_;
    public LocalizedText text_no_;
    public LocalizedText text_ok_;

    public LocalizedText text_no_blue_;
    public LocalizedText text_yes_blue_;

    public Image popup_back_;
    /// <summary>
    /// Every hide clears this field, so a callback lasts for one showing.
    /// </summary>
    public ButtonClickedEvent ad_onclicked_;
    public bool reopened_;
    public GenerationImage images_yes_ad_;

    /// <summary>
    /// ok and cancel are localization keys, not display text, and an empty key keeps the button's
    /// current label. A type with no matching case shows no buttons at all.
    /// </summary>
    public void OpenPopup(string title, string content, Popup_Button_Type type = Popup_Button_Type.Button_Two, string ok = "", string cancel = "", string ad_text = "")
    {
        gameObject.SetActive(true);
        text_title_.text = title;
        text_content_.text = content;
        text_ad_.text = ad_text;

        // All buttons are hidden first so that a layout from an earlier call never carries into
        // this one.
        ResetButtons();
        switch(type)
        {
            case Popup_Button_Type.Button_One:
                text_ok_.transform.parent.gameObject.SetActive(true);
                SetButtonText(text_ok_, ok);
                break;

            case Popup_Button_Type.Button_Two:
                text_yes_.transform.parent.gameObject.SetActive(true);
                text_no_.transform.parent.gameObject.SetActive(true);
                SetButtonText(text_yes_, ok);
                SetButtonText(text_no_, cancel);
                break;

            case Popup_Button_Type.Button_Two_No_Blue:
                text_yes_.transform.parent.gameObject.SetActive(true);
                text_no_blue_.transform.parent.gameObject.SetActive(true);

                SetButtonText(text_yes_, ok);
                SetButtonText(text_no_blue_, cancel);
                break;

            case Popup_Button_Type.Button_Two_Ad:
                text_yes_.transform.parent.gameObject.SetActive(true);
                text_no_.transform.parent.gameObject.SetActive(true);
                // The ad and point layouts show the same icon object beside yes: image 0 for ad
                // and image 1 for point.
                images_yes_ad_.gameObject.SetActive(true);
                images_yes_ad_.DrawImage(0, false);

                SetButtonText(text_yes_, ok);
                SetButtonText(text_no_, cancel);
                break;

            case Popup_Button_Type.Button_Two_Point:
                text_yes_.transform.parent.gameObject.SetActive(true);
                text_no_.transform.parent.gameObject.SetActive(true);
                images_yes_ad_.gameObject.SetActive(true);
                images_yes_ad_.DrawImage(1, false);

                SetButtonText(text_yes_, ok);
                SetButtonText(text_no_, cancel);
                break;

            case Popup_Button_Type.Button_Two_Yes_Blue:
                text_yes_blue_.transform.parent.gameObject.SetActive(true);
                text_no_.transform.parent.gameObject.SetActive(true);

                SetButtonText(text_yes_blue_, ok);
                SetButtonText(text_no_, cancel);
                break;
        }
        OpenEffect();
    }

    public void HidePopup()
    {
        // Each reference is tested with Unity's object truth check before its label key is reset.
        if (text_yes_)
            text_yes_.Resetkey();
        if (text_no_)
            text_no_.Resetkey();
        if (text_ok_)
            text_ok_.Resetkey();
        if (text_yes_blue_)
            text_yes_blue_.Resetkey();
        if (text_no_blue_)
            text_no_blue_.Resetkey();
        ad_onclicked_ = null;
        gameObject.SetActive(false);
        popup_back_.gameObject.SetActive(false);
    }

    private void ResetButtons()
    {
        text_yes_.transform.parent.gameObject.SetActive(false);
        text_yes_blue_.transform.parent.gameObject.SetActive(false);
        text_no_.transform.parent.gameObject.SetActive(false);
        text_no_blue_.transform.parent.gameObject.SetActive(false);
        text_ok_.transform.parent.gameObject.SetActive(false);
        images_yes_ad_.gameObject.SetActive(false);
    }

    private void OpenEffect()
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = 0.0f;
        // Alpha fades from 0 to 1 and scale grows from zero to one, both over 0.2 seconds.
        DOTween.To(() => cg.alpha, x => cg.alpha = x, 1.0f, 0.2f);
		this.transform.localScale = Vector3.zero;        
        this.transform.DOScale(Vector3.one, 0.2f);        
        popup_back_.gameObject.SetActive(true);
    }

    private void SetButtonText(LocalizedText button_text, string name)
    {
        if (string.IsNullOrEmpty(name))
            return;

        button_text.UpdateKey(name);
    }

    public void OnClickAD()
    {
        // The callback is copied first because HidePopup sets ad_onclicked_ to null; the copy is
        // then invoked with true.
        ButtonClickedEvent temp_action = ad_onclicked_;
        HidePopup();
        if (temp_action != null)
            temp_action(true);
    }

    public void OnClickNormal()
    {
        // Same pattern, reporting false for the normal choice.
        ButtonClickedEvent temp_action = ad_onclicked_;
        HidePopup();
        if (temp_action != null)
            temp_action(false);
    }

    public void OnOk()
    {
        // The single-button OK reports true, like the ad button.
        ButtonClickedEvent temp_action = ad_onclicked_;
        HidePopup();
        if (temp_action != null)
            temp_action(true);
    }
}
