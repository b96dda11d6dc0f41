/// <summary>
/// Holds one breakdown's repair gold amounts, type and popup flag; SetBreakdown fills them and
/// raises the flag, while ResetBreakdown zeroes them and returns the type to None_Type.
/// </summary>
public class Breakdown
{
    public long reward_repair_gold_ { get; set; }
    public long reward_ad_repair_gold_ { get; set; }
    public long reward_normal_repair_gold_ { get; set; }
    public BreakdownType breakdown_type_ { get; set; }
    public bool opened_popup_ { get; set; }

    public void SetBreakdown(BreakdownType type, long normal_gold, long ad_gold)
    {
        // reward_repair_gold_ is not written here; only ResetBreakdown sets it.
        reward_ad_repair_gold_ = ad_gold;
        reward_normal_repair_gold_ = normal_gold;
        breakdown_type_ = type;
        opened_popup_ = true;
    }
    public void ResetBreakdown()
    {
        reward_repair_gold_ = 0;
        reward_ad_repair_gold_ = 0;
        reward_normal_repair_gold_ = 0;
        breakdown_type_ = BreakdownType.None_Type;
        opened_popup_ = false;
    }
}
