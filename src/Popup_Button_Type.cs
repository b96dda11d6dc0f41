/// <summary>
/// Popup button layouts, numbered from 0 in declared order.
/// </summary>
public enum Popup_Button_Type
{
    Button_One,
    Button_Two,
    Button_Two_No_Blue,
    Button_Two_Ad,
    Button_Two_Point,
    Button_Two_Yes_Blue
}
