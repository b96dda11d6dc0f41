/*
 * Offers a choice between a normal and a doubled gold reward. OpenPopup turns off raycasts on the
 * listed targets so clicks cannot reach them. It labels the double option as a gem purchase when
 * the board holds enough gems for idle_gold2x_point_cost_, and as an ad otherwise.
 * OnClickDoubleReward takes the same branch: it spends gems directly, or asks AdMobManager for a
 * reward video with this object as the AD_VideoInterface that receives AD_VideoResult. Either
 * outcome reaches ad_onclicked_ with true for double and false for normal.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewardPopup : MonoBehaviour, AD_VideoInterface
{
    public GameObject[] blocks_raycast_tragets_;
    public Text content_text_;
    public Camera main_camera_;

    public ButtonClickedEvent ad_onclicked_;
    public Text ad_text_;    
    public Text add_gold_text_;
    public Image popup_back_;
    public GenerationImage ad_images_;

    /// <summary>
    /// True while a reward video has been requested and no result has come back;
    /// OnClickNormalReward uses it to cancel that video.
    /// </summary>
    bool request_already_ = false;

    void Start ()
    {
    }

    public void OpenPopup(string content, string add_gold)
    {
        gameObject.SetActive(true);
        content_text_.text = content;
        add_gold_text_.text = add_gold;

        foreach (var target in blocks_raycast_tragets_)
            target.GetComponent<CanvasGroup>().blocksRaycasts = false;

        Singleton<CommonValue>.Instance.ClearString();
        
        // With 5 gems and a cost of 5, the point message with the cost is shown; with 4 gems, the
        // ad message is shown.
        if (MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem >= Singleton<CommonValue>.Instance.idle_gold2x_point_cost_)
        {
            ad_images_.DrawImage(1, false);
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("point_message_02"), Singleton<CommonValue>.Instance.idle_gold2x_point_cost_);
        }
        else
        {
            ad_images_.DrawImage(0, false);
            Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("ad_message_02"));
        }

        ad_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();

        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = 0.0f;
        // The intro fades and scales over 1.0 second.
        DOTween.To(() => cg.alpha, x => cg.alpha = x, 1.0f, 1.0f);
        this.transform.localScale = Vector3.zero;
        this.transform.DOScale(Vector3.one, 1.0f);
        popup_back_.gameObject.SetActive(true);
    }

    public void HidePopup()
    {
        foreach (var target in blocks_raycast_tragets_)
            target.GetComponent<CanvasGroup>().blocksRaycasts = true;

        CanvasGroup cg = GetComponent<CanvasGroup>();
        if (cg)
        {
            DOTween.To(() => cg.alpha, x => cg.alpha = x, 0.0f, 0.3f);
        }
        this.transform.DOScale(Vector3.zero, 0.5f);
        // The coroutine is started by name, so OnHide must keep its name.
        StartCoroutine("OnHide");
        popup_back_.gameObject.SetActive(false);
    }

    public void OnClickDoubleReward()
    {
        request_already_ = true;

        if (MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem >= Singleton<CommonValue>.Instance.idle_gold2x_point_cost_)
        {
            // Gems are deducted here, and the result is reported as a completed video, so both
            // paths share the success handling in AD_VideoResult.
            MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem -= Singleton<CommonValue>.Instance.idle_gold2x_point_cost_;
            AD_VideoResult(RewardedVideoCloseType.complete);
        }
        else
        {
            MonoSingleton<AdMobManager>.Instance.ShowADVideo(AD_Video_Type.Reward_Gold, this);
        }
    }

    public void AD_VideoResult(RewardedVideoCloseType type)
    {
        request_already_ = false;

        if (type == RewardedVideoCloseType.complete)
        {
            // Success reports true to the caller before the popup hides.
            ad_onclicked_(true);
            HidePopup();
        }
        else if(type == RewardedVideoCloseType.load_fail)
        {
            // Each failure clears the normal popup's callback so its OK button triggers nothing,
            // then shows a one-button notice. This popup stays open for another choice.
            MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
            string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_error_title");
            string content = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_error_notice");
            MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, content, Popup_Button_Type.Button_One, "popup_ok");
        }
        else if (type == RewardedVideoCloseType.close)
        {
            MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
            string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_force_close");
            string content = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_force_close_msg");
            MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, content, Popup_Button_Type.Button_One, "popup_ok");
        }
        else if (type == RewardedVideoCloseType.requesting)
        {
            MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
            string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("ad_video_request_title");
            string content = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("ad_video_request_msg");
            MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, content, Popup_Button_Type.Button_One, "popup_ok");
        }
    }

    public void OnClickNormalReward()
    {
        ad_onclicked_(false);
        HidePopup();

        // If a video request is still pending, it is closed through AdMobManager and the flag is
        // reset.
        if (request_already_)
        {
            MonoSingleton<AdMobManager>.Instance.CloseADVideo(AD_Video_Type.Reward_Gold);
            request_already_ = false;
        }
    }

    IEnumerator OnHide()
    {
        // The 0.7 second wait outlasts the 0.5 second shrink and the 0.3 second fade started by
        // HidePopup.
        yield return new WaitForSeconds(0.7f);
        gameObject.SetActive(false);
    }
}
