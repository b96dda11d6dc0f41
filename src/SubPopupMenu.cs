/*
 * Base for menu subpopups: showing and closing only toggle the object's active state, and
 * subclasses override both to load or clear content around that.
 */
using UnityEngine;

public class SubPopupMenu : MonoBehaviour
{
    public SubMenuPopup popup_menu_type_;

    public virtual void ShowPopup()
    {
        gameObject.SetActive(true);
    }

    public virtual void ClosePopup()
    {
        gameObject.SetActive(false);
    }
}
