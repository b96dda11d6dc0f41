/*
 * A clickable bonus switch that appears at a random spot inside appear_rect and blinks between two
 * images. A click raises a step counter, capped at 20, applies the matching buff through
 * Event_Manager with a popup, and refreshes the HUD. Left unclicked for more than 10 seconds, it
 * hides and lowers the step by one. Under auto-play it clicks itself while shown, and MinusStep
 * lets other code lower the step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BonusSwitch : MonoBehaviour
{
    /// <summary>
    /// Upper bound for step_.
    /// </summary>
    private int max_step_ = 20;
    private int step_ = 0;

    private float elapsed_ = 0;

    public Image[] imgs_ = new Image[2];
    public RectTransform appear_rect;

    private float blink_ = 0;
    public bool Appear_State { get; set; }
    private void Start()
    {
        DisAppear();
    }

    private void FixedUpdate()
    {
        if (false == this.Appear_State)
        {
            return;
        }

        // Time.deltaTime inside FixedUpdate returns the fixed timestep, so both timers advance
        // once per physics tick.
        this.elapsed_ += Time.deltaTime;

        this.blink_ += Time.deltaTime;
        // About every 0.5 seconds both images flip; because Appear shows image 0 and hides image
        // 1, the two alternate.
        if (blink_ > 0.5f)
        {
            this.imgs_[1].gameObject.SetActive(!this.imgs_[1].gameObject.activeSelf);
            this.imgs_[0].gameObject.SetActive(!this.imgs_[0].gameObject.activeSelf);
            this.blink_ = 0;
        }

        // On timeout the step drops by one; at step 0 it stays at 0 and no buff is reapplied.
        if (this.elapsed_ > 10)
        {
            --this.step_;
            if (this.step_ < 0)
            {
                this.step_ = 0;
            }
            else
            {
                this.ApplayBuff(this.step_, false);
            }

            this.DisAppear();

            this.elapsed_ = 0;

        }

        // With auto-play on, the click happens on the first tick after appearing, before elapsed_
        // can reach the timeout.
        if (Singleton<CommonValue>.Instance.auto_play)
        {
            this.OnClick();
        }
    }

    public void Appear()
    {
        this.gameObject.SetActive(true);
        this.UpdatePostion();
        this.Appear_State = true;
        // The timeout restarts at each appearance.
        this.elapsed_ = 0;

        this.imgs_[0].gameObject.SetActive(true);
        this.imgs_[1].gameObject.SetActive(false);
        MonoSingleton<SoundManager>.Instance.PlaySound(AudioType.bonus_switch_appear, false, 0.2f);
    }

    private void DisAppear()
    {
        this.Appear_State = false;
        this.gameObject.SetActive(false);
    }

    private void UpdatePostion()
    {
        // The random position keeps a 200-unit margin inside every edge of appear_rect.
        float pos_x = UnityEngine.Random.Range(this.appear_rect.rect.xMin + 200f, this.appear_rect.rect.xMax - 200f);
        float pos_y = UnityEngine.Random.Range(this.appear_rect.rect.yMin + 200f, this.appear_rect.rect.yMax - 200f);
        
        this.gameObject.transform.localPosition = new Vector2(pos_x, pos_y);
    }

    public void OnClick()
    {
        // Clicks past 20 keep the step at 20 but still reapply the buff and show the popup.
        ++this.step_;
        if (this.step_ > this.max_step_)
        {
            this.step_ = this.max_step_;
        }

        MonoSingleton<SoundManager>.Instance.PlaySound(AudioType.bonus_switch, false, 0.2f);
        this.ApplayBuff(this.step_, true);

        this.DisAppear();
    }

    /// <param name="step">현재 스텝</param>
    /// <param name="view_popup">팝업 보여지는지 아닌지</param>
    private void ApplayBuff(int step, bool view_popup)
    {
        MonoSingleton<Event_Manager>.Instance.ApplayBonusSwitchBuff(step, view_popup);
        MonoSingleton<Board_Manager>.Instance.main_board_.ui_hud_.UpdateBonusSwitch();
    }

    public void MinusStep(int minus)
    {
        // Step 5 with minus 3 gives 2; minus 5 or more gives 0. Either way the buff is reapplied
        // without a popup.
        if (this.step_ > minus)
        {
            this.step_ -= minus; // 간격
        }
        else
        {
            this.step_ = 0;
        }

        this.ApplayBuff(this.step_, false);
    }
}
