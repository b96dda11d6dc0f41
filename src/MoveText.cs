/*
 * Floating text, optionally with coin particles, built on Phone_Object. ActiveText resets the
 * timers and sets text, colour, direction and delay, then starts DisplayText. DisplayText waits
 * out the delay, fades alpha to zero in 0.05 steps per fixed update, and deletes the object.
 * FixedUpdate drifts the text 0.01 units per tick while it is active, and deletes the object once
 * the 5-second lift_delta_ runs out, even mid-fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoveText : Phone_Object
{
    private MoveTextDirection display_direction_;
    private bool active_text_ = false;
    private float display_delay_ = 1f;
    /// <summary>
    /// Hard lifetime cap in seconds, counted down in FixedUpdate regardless of the fade.
    /// </summary>
    private float lift_delta_ = 5f;
    public MoveTextDirection Display_Direction
    {
        set { this.display_direction_ = value; }
    }
    public float Display_Delay
    {
        set { this.display_delay_ = value; }
    }
    public ParticleSystem coin_;
    public Text text_;

    void Start()
    {

    }
    /// <summary>
    /// Called first in ActiveText so a reused instance starts with fresh timers.
    /// </summary>
    void Reset()
    {
        this.display_delay_ = 1f;
        this.lift_delta_ = 5f;
    }
    void FixedUpdate()
    {
        this.lift_delta_ -= Time.deltaTime;

        // The fade coroutine is stopped by name, which works because it was started by name.
        if (this.lift_delta_ < 0)
        {
            this.StopCoroutine("DisplayText");
            Delete();
        }

        // Before ActiveText or after the fade completes, the text doesn't move.
        if (this.active_text_ == false)
        {
            return;
        }


        Vector3 pos = this.transform.position;
        switch (this.display_direction_)
        {
            case MoveTextDirection.Move_Text_Up:
                pos.y += 0.01f;
                break;
            case MoveTextDirection.Move_Text_Down:
                pos.y -= 0.01f;
                break;
        }

        this.transform.position = pos;
        return;
    }
    public void ActiveText(string display_string, MoveTextDirection direction, float delay,
        Color text_color, MoveTextEffectType effect = MoveTextEffectType.None)
    {
        this.Reset();
        if (null == this.text_)
        {
            Debug.LogError("MoveText text find fail");
            return;
        }

        // effect
        if (null != this.coin_)
        {
            if (effect == MoveTextEffectType.Coin)
            {
                ParticleSystem.MainModule ps_main = this.coin_.main;
                this.coin_.gameObject.SetActive(true);
                // The coin particles live as long as the text's display delay.
                ps_main.startLifetime = delay;
                this.coin_.Play();
            }
            else
            {
                this.coin_.gameObject.SetActive(false);
            }
        }

        // text
        this.text_.text = display_string;
        this.text_.color = text_color;
        this.Display_Direction = direction;
        this.Display_Delay = delay;
        this.active_text_ = true;

        this.StartCoroutine("DisplayText");
    }
    IEnumerator DisplayText()
    {
        yield return new WaitForSeconds(this.display_delay_);

        if (!this.text_)
        {
            Delete();
            yield break;
        }
        
        Color temp_color = new Color();
        // Alpha steps from 1 down by 0.05, one step per fixed update, so the fade takes roughly 20
        // physics ticks.
        for (float alpha = 1; alpha >= 0; alpha -= 0.05f)
        {
            temp_color = this.text_.color;
            temp_color.a = alpha;
            this.text_.color = temp_color;
            yield return new WaitForFixedUpdate();
        }

        this.active_text_ = false;
        Delete();
    }
}
