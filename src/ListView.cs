/*
 * Keeps the rows it instantiates from item_prefab_ under items_. The AddData overloads differ by
 * row component: ListViewItem takes an icon path or an icon index, and ListViewTextItem takes a
 * title and a value. ClearData destroys every tracked row and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListView : MonoBehaviour {

	public GameObject			scroll_view_;
	public GameObject			items_;
	public GameObject			item_prefab_;

	/// <summary>
	/// Tracks only rows added through AddData here or in subclasses; ClearData removes those.
	/// </summary>
	protected	List<GameObject>	list_items_ = new List<GameObject>();
    

	// Use this for initialization
	void Start () {
	}
	

	public void ClearData()
	{
        // Destroy takes effect at the end of the frame, so rows stay under items_ until then.
        foreach( GameObject item in list_items_)
        {
            Destroy( item.gameObject );
        }
        list_items_.Clear();
    }

	/// <summary>
	/// Each AddData returns false without adding when the prefab is missing or lacks the expected
	/// item component; a copy without it is destroyed again.
	/// </summary>
	public bool AddData( System.String icon, System.String name, System.String gold )
	{
        if (null == item_prefab_)
        {
            return false;
        }

        GameObject item = Instantiate(item_prefab_);
		if( null == item ) {
			return false;
		}

		ListViewItem lview = item.GetComponent<ListViewItem>();
		if( null == lview ) {
			Destroy( item );
			return false;
		}

        lview.LoadListItem(icon, name, gold);
		// SetParent keeps the world transform by default, so local position and scale are reset
		// afterwards.
		lview.transform.SetParent( items_.transform );
		lview.transform.localPosition = Vector3.zero;
		lview.transform.localScale = Vector3.one;
		list_items_.Add( lview.gameObject );

        return true;
    }

    public bool AddData(System.String title, System.String value)
    {
        if (null == item_prefab_)
        {
            return false;
        }

        GameObject item = Instantiate(item_prefab_);
        if (null == item)
        {
            return false;
        }

        ListViewTextItem lview = item.GetComponent<ListViewTextItem>();
        if (null == lview)
        {
            Destroy(item);
            return false;
        }
        
        lview.LoadListItem( title, value );
        lview.transform.SetParent(items_.transform);
        lview.transform.localPosition = Vector3.zero;
        lview.transform.localScale = Vector3.one;
        list_items_.Add(lview.gameObject);

        return true;
    }

	/// <summary>
	/// gold defaults to null, which ListViewItem skips and leaves that text unchanged.
	/// </summary>
	public bool AddData(int icon_index, System.String name, System.String gold = null)
    {
        if (null == item_prefab_)
        {
            return false;
        }

        GameObject item = Instantiate(item_prefab_);
        if (null == item)
        {
            return false;
        }

        ListViewItem lview = item.GetComponent<ListViewItem>();
        if (null == lview)
        {
            Destroy(item);
            return false;
        }

        lview.LoadListItem(icon_index, name, gold);
        lview.transform.SetParent(items_.transform);
        lview.transform.localPosition = Vector3.zero;
        lview.transform.localScale = Vector3.one;
        list_items_.Add(lview.gameObject);

        return true;
    }
}
