/*
 * Shows a short notice that hides itself after a given number of seconds. OpenPopup plays a
 * fade-and-scale intro and schedules HidePopup by name with Invoke. HidePopup shrinks the popup
 * while moving it to the stored target point. When the move ends, it resets position and scale and
 * deactivates the popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NoticeAutoHidePopup : MonoBehaviour
{
    public Text text_content_;
    public Vector3 hide_target_point_ = Vector3.zero;
    
    public void OpenPopup(string text, float hide_time, Vector3 pos)
    {
		// Finishing old tweens and cancelling the pending Invoke lets a new notice replace one
		// still on screen without an earlier timer or hide tween closing it early.
		this.transform.DOComplete();

        ResetTweenValue();
        CancelInvoke();
        gameObject.SetActive(true);
        text_content_.text = text;
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = 0.0f;
        DOTween.To(() => cg.alpha, x => cg.alpha = x, 1.0f, 0.2f);
		this.transform.localScale = Vector3.zero;        
        this.transform.DOScale(Vector3.one, 0.2f);
        hide_target_point_ = pos;
		
		// Invoke finds the method by name, so renaming HidePopup breaks the auto-hide.
		Invoke("HidePopup", hide_time);
    }

    public void HidePopup()
    {
        CanvasGroup hide_cg = GetComponent<CanvasGroup>();
        this.transform.DOScale(Vector3.zero, 0.4f);
        hide_cg.transform.DOLocalMove(hide_target_point_, 0.5f).OnComplete(() =>
        {
            ResetTweenValue();
            gameObject.SetActive(false);
        });
    }

    private void ResetTweenValue()
    {
        CanvasGroup hide_cg = GetComponent<CanvasGroup>();
        hide_cg.transform.localPosition = Vector3.zero;       
        this.transform.localScale = Vector3.one;
    }
}
