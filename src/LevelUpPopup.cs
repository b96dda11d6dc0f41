/*
 * Shows a level-up popup listing what improved between two levels, then hides it. OpenPopup
 * finishes running tweens, resets position and scale, cancels a pending hide, fills list_view_
 * with one text row per improvement and sizes popup_guide_. It then fades and scales the popup in
 * and schedules HidePopup after 3 seconds. HidePopup shrinks the popup toward hide_target_point_
 * and deactivates it when the move completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelUpPopup : MonoBehaviour {

    public Text             text_content_;
    public Text             text_level_;
    public RectTransform    popup_guide_;

    public ListView         list_view_;
				
    public Vector3          hide_target_point_ = Vector3.zero;



    public void OpenPopup( Level_Data old_level, Level_Data new_level )
    {
        // Finishing tweens and cancelling invokes first lets a second level-up restart an open
        // popup, so an earlier hide cannot deactivate the new one.
        transform.DOComplete();

        ResetTweenValue();

        CancelInvoke();

        gameObject.SetActive( true );


        text_level_.text = new_level.key_.ToString();


        list_view_.ClearData();

        // Height is 520 plus 110 per row. For example, a new title and a gem reward give 740.
        float data_height = 520.0f;

        Singleton<CommonValue>.Instance.ClearString();
        // Each row is built in the shared builder and cleared after use, so the next row starts
        // empty.
        if( old_level.title_ != new_level.title_ )
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.Append( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "level_popup_msg_01" ) );
			list_view_.AddData( Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), System.String.Empty );
            Singleton<CommonValue>.Instance.ClearString();

            data_height += 110.0f;
        }

        if( new_level.gem_reward_ > 0 )
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "level_popup_msg_02" ), new_level.gem_reward_ );
			list_view_.AddData( Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), System.String.Empty );
            Singleton<CommonValue>.Instance.ClearString();
            data_height += 110.0f;
        }

        // Gold, repair and charge rows appear only when the new level's value is higher than the
        // old.
        if( old_level.gold_ < new_level.gold_ )
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.Append( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "level_popup_msg_03" ) );
            list_view_.AddData( Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), System.String.Empty  );
            Singleton<CommonValue>.Instance.ClearString();

            data_height += 110.0f;
        }

        if( old_level.repair_buff_ < new_level.repair_buff_ )
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "level_popup_msg_04" ), new_level.repair_buff_ );
			list_view_.AddData( Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), System.String.Empty );
            Singleton<CommonValue>.Instance.ClearString();

            data_height += 110.0f;
        }

        if(old_level.charge_buff_ < new_level.charge_buff_ )
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "level_popup_msg_05" ), new_level.charge_buff_ );
			list_view_.AddData( Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), System.String.Empty );
            Singleton<CommonValue>.Instance.ClearString();
            data_height += 110.0f;
        }


        popup_guide_.sizeDelta = new Vector2( popup_guide_.sizeDelta.x, data_height );


        // A CanvasGroup on this object is required for the fade.
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = 0.0f;
        DOTween.To( () => cg.alpha, x => cg.alpha = x, 1.0f, 0.2f );

        transform.localScale = Vector3.zero;
        transform.DOScale( Vector3.one, 0.2f );

        Invoke( "HidePopup", 3.0f );
    }

    public void HidePopup()
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();



        transform.DOScale( Vector3.zero, 0.4f );
        // On completion, position and scale are restored before deactivation, so the next open
        // starts from the center at full size.
        cg.transform.DOLocalMove( hide_target_point_, 0.5f ).OnComplete( () => { ResetTweenValue(); gameObject.SetActive( false ); } );
    }



    void ResetTweenValue()
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
    }
}
