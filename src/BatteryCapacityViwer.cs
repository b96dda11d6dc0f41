/*
 * Shows a battery's charge as one of five level images plus a coloured rich-text "current/max"
 * label. UpdateCapacity turns the charge ratio into a whole percentage and maps it to an image
 * bucket. It swaps the visible image only when the bucket changes. It then rebuilds the label in
 * the shared CommonValue string builder, appending a bonus when the max exceeds the main board
 * battery's initial max.
 */
using UnityEngine;
using UnityEngine.UI;

public class BatteryCapacityViwer : MonoBehaviour
{
    /// <summary>
    /// Level images ordered from lowest to highest charge; indices 0 through 4 are addressed, so
    /// five entries are needed.
    /// </summary>
    public UnityEngine.UI.Image[] images_;
    public int Active_Image_Index
    {
        get => this.active_image_index_;
        set => this.active_image_index_ = value;
    }

    /// <summary>
    /// -1 matches no bucket, so the first UpdateCapacity call always sets image visibility.
    /// </summary>
    private int active_image_index_ = -1;

    public UnityEngine.UI.Text capacity_text_;

    private void Start()
    {
    }

    public void UpdateCapacity(int cur_capacity, int max_capacity)
    {
        int target_image_index = 0;
        // The float percentage is truncated to an int: 37 of 120 gives 30.83, stored as 30.
        int progress = (int)((float)cur_capacity / max_capacity * 100f);
        
        // Buckets are 75 and up → 4, 50–74 → 3, 25–49 → 2, 10–24 → 1, and below 10 → 0; a progress
        // of 30 selects index 2.
        if (progress >= 75)
        {
            target_image_index = 4;
        }
        else if (progress>=50)
        {
            target_image_index = 3;
        }
        else if (progress >= 25)
        {
            target_image_index = 2;
        }
        else if (progress >= 10)
        {
            target_image_index = 1;
        }
        else
        {
            target_image_index = 0;
        }


        // Images are toggled only when the bucket changes, so repeated updates within one bucket
        // do no SetActive work.
        if (this.Active_Image_Index != target_image_index)
        {

            // Every image is hidden first so that exactly one stays visible.
            for (int i = 0; i < this.images_.Length; i++)
            {
                this.images_[i].gameObject.SetActive(false);
            }

            this.images_[target_image_index].gameObject.SetActive(true);

            this.Active_Image_Index = target_image_index;
        }

        // The builder is a shared singleton buffer, so it is cleared before appending and read out
        // before anything else uses it.
        Singleton<CommonValue>.Instance.ClearString();
        // Extra capacity over the main board battery's initial max; a max of 1200 against an
        // initial 1000 gives 200.
        int diff = max_capacity - MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Battery_Init_Max_Capacity;

        // Buckets 3 and 4 (50% and above) colour the current value lime; lower buckets colour it
        // red.
        if (this.Active_Image_Index > 2)
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("<color=lime>{0}</color>/<color=silver>{1}</color>", cur_capacity, max_capacity);
        }
        else
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("<color=red>{0}</color>/<color=silver>{1}</color>", cur_capacity, max_capacity);
        }

        // Only a positive difference is appended, as "(+200)"; zero or negative adds nothing.
        if (diff > 0)
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("<color=#edff9aff>(+{0})</color>", diff);
        }

        this.capacity_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
    }
}
