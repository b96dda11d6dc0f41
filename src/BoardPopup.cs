/*
 * Builds and animates the board change popup. OpenPopup looks up the current and next board info
 * and writes the current slot count, TP and generation. When a next board exists, it also writes
 * that board's slot count and the gold and TP costs, with gold shown in red when the player can't
 * afford it. upgradeable_ combines two main board checks and is forced false when there is no next
 * board; it picks the button's label key and decides whether OnOk runs UpgradeMainBoard. The popup
 * fades and scales in over 0.2 seconds using DOTween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BoardPopup : MonoBehaviour
{
    public Text text_current_content_;
    public Text text_next_content_;
    public Image popup_back_;
    public GenerationImage img_;
    public Text text_generation_;
    public Button button_;

    /// <summary>
    /// Recomputed on every OpenPopup and read by OnOk, so OnOk acts on the state from the last
    /// open.
    /// </summary>
    private bool upgradeable_ = false;

    public void OpenPopup(int current_key, int next_key)
    {
        Board_Info current_info;
        // Lookup results aren't checked here: a null current_info aborts below, and a null
        // next_info takes the last-tier branch.
        MonoSingleton<Board_Manager>.Instance.GetBoardInfo(current_key, out current_info);

        Board_Info next_info;
        MonoSingleton<Board_Manager>.Instance.GetBoardInfo(next_key, out next_info);

        if (null == current_info)
        {
            return;
        }

        img_.DrawImage(current_info.generation_ - 1, false, false);

        // board slot count
        int slot_count = current_info.slot_count_;
        // TP and gold are read once, so the texts and the red highlight use the same snapshot.
        int tp = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Tp;
        long gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold;

        Singleton<CommonValue>.Instance.ClearString();

        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
            MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("board_change_text01"),
            slot_count);
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
        // With the "#,#" format, 0 prints as an empty string, so a TP of zero is passed as the raw
        // int to print "0".
        if (tp > 0)
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
                MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("board_change_text02"),
                tp.ToString("#,#"));
        }
        else
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
                MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("board_change_text02"),
                tp);
        }

        this.text_current_content_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();

        // gen
        Singleton<CommonValue>.Instance.ClearString();

        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
                MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("generation_board"),
                current_info.generation_);
        this.text_generation_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();

        // Both the button-active check and the upgradeable check on the main board must pass.
        this.upgradeable_ =
            MonoSingleton<Board_Manager>.Instance.main_board_.IsActiveUpgradeBtn()
            && MonoSingleton<Board_Manager>.Instance.main_board_.IsUpgradeable();

        if (null != next_info)
        {
            slot_count = next_info.slot_count_;
            // The costs are taken from current_info, that is, the price of leaving the current
            // board.
            int cost_tp = current_info.change_cost_tp_;
            long cost_gold = current_info.change_cost_gold_;

            Singleton<CommonValue>.Instance.ClearString();

            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
                MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("board_change_text03"),
                slot_count);
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();

            // When gold is below the cost, the converted amount is wrapped in red rich-text tags
            // before it is formatted into the localized template.
            if (gold < cost_gold)
            {
                string red_cost_text = "<color=red>";
                red_cost_text += Welrevan.ConvertGold(cost_gold);
                red_cost_text += "</color>";

                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
               MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("board_change_text04"),
               red_cost_text);
            }
            else
            {
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
               MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("board_change_text04"),
               Welrevan.ConvertGold(cost_gold));
            }

            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
            // "#,0" keeps a zero TP cost visible as "0", unlike "#,#".
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
                MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("board_change_text05"),
                cost_tp.ToString("#,0"));

            this.text_next_content_.text= Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
        }
        else
        {
            this.text_next_content_.text = string.Empty;
            // Without a next board, the button can only close the popup.
            this.upgradeable_ = false;
        }

        // Unity object truthiness also skips a button that was assigned but later destroyed.
        if (this.button_)
        {
            // Passing true also searches inactive children for the label.
            LocalizedText localized_text = this.button_.GetComponentInChildren<LocalizedText>(true);
            if (localized_text)
            {
                // The label key reads "change" when an upgrade will happen and "ok" otherwise,
                // matching what OnOk will do.
                if (this.upgradeable_)
                {
                    localized_text.UpdateKey("menu_board_change");
                }
                else
                {
                    localized_text.UpdateKey("popup_ok");
                }
            }
        }

        this.gameObject.SetActive(true);

        // Requires a CanvasGroup on the popup; alpha starts at 0 and tweens to 1 in 0.2 seconds.
        CanvasGroup cg = this.GetComponent<CanvasGroup>();
        cg.alpha = 0f;
        DOTween.To(() => cg.alpha, x => cg.alpha = x, 1, 0.2f);

        // Scale starts at zero and grows to full size over the same 0.2 seconds as the fade.
        transform.localScale = Vector3.zero;
        this.transform.DOScale(Vector3.one, 0.2f);

        this.popup_back_.gameObject.SetActive(true);
        

    }

    public void HidePopup()
    {
        this.gameObject.SetActive(false);
        this.popup_back_.gameObject.SetActive(false);
    }

    public void OnOk()
    {
        // The popup hides first, then upgrades only if the last OpenPopup judged it possible.
        this.HidePopup();

        if (this.upgradeable_)
        {
            MonoSingleton<Board_Manager>.Instance.main_board_.UpgradeMainBoard();
        }
    }

}
