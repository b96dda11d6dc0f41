/*
 * Writes a title and a value into the two Text fields of a row created by ListView.AddData(title,
 * value). Neither Text may be null.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListViewTextItem : MonoBehaviour {

	public Button           item_;
	public Text             title_text_;
    public Text             value_text_;


	// Use this for initialization
	void Start () {
	
	}

    public void LoadListItem(System.String title, System.String value)
    {
        title_text_.text = title;
        value_text_.text = value;
    }
    
}
