/*
 * A ListView that shows itself while it holds help rows and hides itself once items_ has none.
 * AddHelpData adds a ListViewTextHelpItem row and activates the board. FixedUpdate deactivates it
 * after the rows' close buttons have destroyed them all.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListViewHelpBoard : ListView {

    // Use this for initialization
    void Start () {

	}


    void FixedUpdate()
    {
        if (false == gameObject.activeSelf)
        {
            return;
        }

        // Counts the actual children of items_, not list_items_, so rows destroyed by their own
        // close button are noticed.
        if (items_.transform.childCount == 0)
        {
            gameObject.SetActive( false );
        }
    }


    public bool AddHelpData(System.String title, System.String value, HelpViewType type)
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

        ListViewTextHelpItem lview = item.GetComponent<ListViewTextHelpItem>();
        if (null == lview)
        {
            return false;
        }

        lview.LoadListItem(title, value, type);
        lview.transform.SetParent(items_.transform);
        lview.transform.localPosition = Vector3.zero;
        lview.transform.localScale = Vector3.one;
        list_items_.Add(lview.gameObject);

        if (false == gameObject.activeSelf)
        {
            gameObject.SetActive( true );
        }

        return true;
    }
}
