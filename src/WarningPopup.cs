/*
 * Modal popup that shows a title, content, optional localized button labels and an ad message,
 * animating in over 0.2 seconds. The single ad_onclicked_ callback receives true from the ad
 * button and false from the normal button, then HidePopup restores default labels, hides the
 * backdrop and clears the callback so the next opener must set its own.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WarningPopup : MonoBehaviour
{
    public Text text_title_;
    public Text text_content_;
    public Text text_ad_;
    public LocalizedText text_ok_;
    public LocalizedText text_cancel_;
    public ButtonClickedEvent ad_onclicked_ = null;
    public GameObject popup_back_;
    public GenerationImage ad_images_;
    public void OpenPopup(string title, string content, BreakdownType warnning_type, string ok = "", string cancel = "")
    {
        gameObject.SetActive(true);

        text_title_.text = title;
        text_content_.text = content;

        // An empty key leaves the label's current key unchanged.
        if (ok != string.Empty && text_ok_) { text_ok_.UpdateKey(ok); }
        if (cancel != string.Empty && text_cancel_) { text_cancel_.UpdateKey(cancel); }
        Singleton<CommonValue>.Instance.ClearString();       
        ad_images_.DrawImage(0, false, false);
        Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("ad_message_01"));
        text_ad_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();

        CanvasGroup cg = GetComponent<CanvasGroup>();

        // Alpha and scale both start at zero so the two tweens fade and grow the popup into view
        // together.
        cg.alpha = 0;
        DOTween.To(() => { return cg.alpha; }, x => { cg.alpha = x; }, 1f, 0.2f);
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.2f);

        if(popup_back_)
            popup_back_.SetActive(true);
    }

    public void HidePopup()
    {
        if (text_ok_)
            text_ok_.Resetkey();

        if (text_cancel_)
            text_cancel_.Resetkey();

        if (popup_back_)
            popup_back_.SetActive(false);

        ad_onclicked_ = null;
        gameObject.SetActive(false);
    }

    public void OnClickAD()
    {
        // Invoked before HidePopup, which clears it.
        ad_onclicked_(true);
        HidePopup();
    }

    public void OnClickNormal()
    {
        ad_onclicked_(false);
        HidePopup();
    }
}
