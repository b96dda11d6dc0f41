/*
 * Pages through a sequence of prolog images, one at a time. Start hides all images and shows page
 * 0. OnNext and OnBefore step the index, and stepping past the last page calls callback_ instead.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Prolog : MonoBehaviour
{
    public delegate void EndCallback();

    public EndCallback callback_;

    public Image[] prolog_imgs_;

    private int view_index_;

    void Start()
    {
        for (int i = 0; i < prolog_imgs_.Length; ++i)
        {
            prolog_imgs_[i].gameObject.SetActive(false);
        }
        OnViewPage(0);
    }

    public void OnNext()
    {
        // With three images, OnNext on index 2 gives 3 >= 3, so the callback runs and the index
        // stays at 2.
        if (view_index_ + 1 >= prolog_imgs_.Length)
        {
            callback_();
            return;
        }

        OnViewPage(++view_index_);
    }

    public void OnBefore()
    {
        // At page 0 OnBefore does nothing, so the index never goes negative.
        if (view_index_ - 1 < 0)
            return;

        OnViewPage(--view_index_);
    }

    private void OnViewPage(int page)
    {
        for (int i = 0; i < prolog_imgs_.Length; ++i)
        {
            if (prolog_imgs_[i].gameObject.activeSelf)
                prolog_imgs_[i].gameObject.SetActive(false);
        }

        prolog_imgs_[page].gameObject.SetActive(true);        
    }
}
