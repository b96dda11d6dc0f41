/*
 * Fills one list row: an icon from a Resources texture path or a GenerationImage index, plus name
 * and gold texts. A null or empty string leaves that text as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class ListViewItem : MonoBehaviour {

	public Button           item_;
	public Text	            name_;
	public Text             gold_;
	public Image            icon_;
    public GenerationImage  imgs_;

	// Use this for initialization
	void Start () {
	
	}
	
    public void LoadListItem( System.String icon, System.String name, System.String gold )
    {

		// A missing path leaves the icon untouched. Otherwise a sprite covers the whole texture
		// with a centered pivot.
		Texture2D my_texture = ( Resources.Load( icon, typeof( Texture2D ) ) ) as Texture2D;
		if( null != my_texture && null != icon_ ) {
			Rect rect = new Rect(0f, 0f, my_texture.width, my_texture.height);
			icon_.sprite = Sprite.Create(my_texture, rect, new Vector2(0.5f, 0.5f));
		}

        if (null != name_ && 
            false == string.IsNullOrEmpty(name) )
        {
            name_.text = name;
        }

        if (null != gold_ && 
            false == string.IsNullOrEmpty(gold) )
        {
            gold_.text = gold;
        }
    }

    public void LoadListItem(int icon_index, System.String name, System.String gold)
    {

        // imgs_ must be assigned. An out-of-range index leaves its images unchanged.
        imgs_.DrawImage(icon_index);

        if (null != name_ &&
            false == string.IsNullOrEmpty(name))
        {
            name_.text = name;
        }

        if (null != gold_ &&
            false == string.IsNullOrEmpty(gold))
        {
            gold_.text = gold;
        }
    }
}
