/*
 * Pages through a fixed set of tutorial page objects with next and previous buttons, showing only
 * the current page, while stepping past either end opens a popup instead of moving. Past the last
 * page the popup has two buttons and OnClickClose as its callback, which hides the window; before
 * the first page it is a one-button notice with no callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialWindow : MonoBehaviour
{
    public Button next;
    public Button before;
    public GameObject[] pages = new GameObject[2];
    int page_ = 0;
    bool opened_ = false;
    // 한번만 실행
    void Start()
    {
        // OpenTutorial may run before Start; returning here keeps the page and buttons it has just
        // shown visible.
        if (opened_)
            return;
        for (int i = 0; i < pages.Length; ++i)
        {
            pages[i].SetActive(false);
        }
        next.gameObject.SetActive(false);
        before.gameObject.SetActive(false);
    }
    public void OpenTutorial()
    {
        pages[page_].SetActive(true);
        next.gameObject.SetActive(true);
        before.gameObject.SetActive(true);
        opened_ = true;
    }
    public void OnNext()
    {
        // True when page_ is already the last index, e.g. page_ 1 with 2 pages.
        if(pages.Length <= page_ + 1)
        {
            MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = OnClickClose;
            string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_popup_title");
            string content = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_close_desc");
            MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, content, Popup_Button_Type.Button_Two);     
            return;
        }

        pages[page_].SetActive(false);
        ++page_;
        pages[page_].SetActive(true);
    }
    public void OnBefore()
    {
        if(0 > page_ - 1)
        {
            MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
            string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_popup_title");
            string content = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_first_page_desc");
            MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, content, Popup_Button_Type.Button_One, "popup_ok");
            return;
        }
        
        pages[page_].SetActive(false);
        --page_;
        pages[page_].SetActive(true);
    }

    /// <summary>
    /// Popup callback; only a true result closes the window. page_ is not reset, so a later
    /// OpenTutorial shows the page last viewed.
    /// </summary>
    public void OnClickClose(bool ok)
    {
        if (false == ok)        
            return;

        opened_ = false;
        gameObject.SetActive(false);        
    }
}
