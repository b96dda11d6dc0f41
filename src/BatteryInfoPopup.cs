/*
 * Fills and shows a detail popup for a battery looked up by key through Board_Manager: its name,
 * grade, capacity and generation image. When a follow-up battery exists, the popup also shows that
 * battery's capacity, the gold cost, and an upgrade button that is visible only if the player's
 * gold covers the cost. While the popup is open, raycast blocking is switched off on the listed
 * canvas groups, and HidePopup switches it back on. OnClickUpgrade hands the upgrade to the main
 * board battery and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class BatteryInfoPopup : MonoBehaviour
{
    /// <summary>
    /// Each listed object is expected to carry a CanvasGroup, because its GetComponent result is
    /// used directly.
    /// </summary>
    public GameObject[] blocks_raycast_tragets_;
    public Camera main_camera_;

    public Text text_name_;
    public Text text_grade_;
    public Text text_capacity_;
    public Text text_next_;
    public Text text_next_need_gold_;
    public Text text_next_capacity_;
    public Button upgrade_button_;
    public Text upgrade_button_Text_;
    public Image popup_back_;
    public GenerationImage imgs_;
    public GameObject next_text_obj_;

    /// <summary>
    /// Key of the battery last opened successfully.
    /// </summary>
    private int battery_key_ = 0;
    public void OpenPopup(int key)
    {
        Battery_Info battery_info;

        // For an unknown key the method returns before changing any text or visibility.
        if (false == MonoSingleton<Board_Manager>.Instance.GetBatteryInfo(key, out battery_info))
        {
            return;
        }

        this.battery_key_ = key;

        this.gameObject.SetActive(true);

        // device name
        this.text_name_.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("battery");

        // device grade
        this.text_grade_.text = battery_info.grade_.ToString();


        // battery capacity
        this.text_capacity_.text = battery_info.battery_capacity_.ToString("#,#");
        
        // Generation numbers start at 1 while image indices start at 0, hence the minus one.
        this.imgs_.DrawImage(battery_info.generation_ - 1, false, false);
       

        // 다음
        this.text_next_.text = string.Empty;
        // Next-tier texts are emptied so values from a previous open don't linger when there is no
        // next battery.
        this.text_next_need_gold_.text = string.Empty;
        this.text_next_capacity_.text = string.Empty;

        Battery_Info next_info;
        // change_battery_key_ points to the next battery; a failed lookup means this battery is
        // the last tier, so the button and next-tier texts are hidden.
        if (false == MonoSingleton<Board_Manager>.Instance.GetBatteryInfo(battery_info.change_battery_key_, out next_info))
        {
            this.upgrade_button_.enabled = false;
            this.upgrade_button_.gameObject.SetActive(false);
            this.next_text_obj_.SetActive(false);
        }
        else
        {
            this.upgrade_button_.enabled = true;
            this.next_text_obj_.SetActive(true);

            // next text
            this.text_next_.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("module_change");
            this.text_next_capacity_.text = next_info.battery_capacity_.ToString("#,#");

            // The cost comes from the current battery's change_cost_. If it exceeds the gold held,
            // the cost turns red and the button is hidden, although it stays enabled.
            if (battery_info.change_cost_ > MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold)
            {
                this.text_next_need_gold_.color = Color.red;
                this.upgrade_button_.gameObject.SetActive(false);
            }
            else
            {
                this.text_next_need_gold_.color = Color.white;
                this.upgrade_button_.gameObject.SetActive(true);
            }

            this.text_next_need_gold_.text = Welrevan.ConvertGold(battery_info.change_cost_);
        }


        // raycast off
        foreach (var item in this.blocks_raycast_tragets_)
        {
            item.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        // The background is shown last, after all texts are filled.
        this.popup_back_.gameObject.SetActive(true);
    }

    public void HidePopup()
    {
        // raycast on
        foreach (var item in this.blocks_raycast_tragets_)
        {
            item.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        this.gameObject.SetActive(false);
        this.popup_back_.gameObject.SetActive(false);
    }

    public void OnClickUpgrade()
    {
        MonoSingleton<Board_Manager>.Instance.main_board_.battery_.OnClickUpgradeButton();
        this.HidePopup();
    }
}
