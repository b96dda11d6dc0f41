/*
 * Labels a login button as login or logout, depending on whether GPGSMgr reports a signed-in user.
 * While the menu is open, FixedUpdate polls the login state and relabels the button only when that
 * state changes from the cached value.
 */
using UnityEngine;

public class EtcSubPopupMenu : SubPopupMenu
{
    private bool opened_ = false;
    private bool islogin_ = true;

    public LocalizedText login_text_;

    public override void ShowPopup()
    {
        gameObject.SetActive(true);
        opened_ = true;
        islogin_ = MonoSingleton<GPGSMgr>.Instance.IsLogin;
        UpdateText();
    }

    public override void ClosePopup()
    {
        gameObject.SetActive(false);
        opened_ = false;
    }

    void FixedUpdate()
    {
        if (opened_ == false)
            return;

        // The cache is set at ShowPopup, so the first poll relabels only if the state changed
        // after opening.
        if(islogin_ != MonoSingleton<GPGSMgr>.Instance.IsLogin)
        {
            UpdateText();
            islogin_ = MonoSingleton<GPGSMgr>.Instance.IsLogin;
        }
    }

    private void UpdateText()
    {
        if (MonoSingleton<GPGSMgr>.Instance.IsLogin)
            login_text_.UpdateKey("menu_etc_logout");
        else
            login_text_.UpdateKey("menu_etc_login");
    }
}
