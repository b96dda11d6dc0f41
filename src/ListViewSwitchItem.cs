/*
 * Writes a title and a description into two Text fields, both of which must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListViewSwitchItem : MonoBehaviour {


    public Text   text_01_;
    public Text   text_02_;

	public ListViewSwitchItem()
    {

    }

    public void LoadListItem(string title, string desc)
    {
        text_01_.text = title;
        text_02_.text = desc;
    }
}
