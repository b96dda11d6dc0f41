/*
 * One help row: it sets the title and description, picks an image by HelpViewType, and closes by
 * destroying its own object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListViewTextHelpItem : MonoBehaviour {

	
    public Button           close_;
    public Text             title_text_;
    public Text             description_text_;
    public GenerationImage  img_;



	// Use this for initialization
	void Start () {
	
	}

    public void LoadListItem(System.String title, System.String desc, HelpViewType type)
    {

        title_text_.text = title;
        description_text_.text = desc;

        // add maps to 0, breakdown to 1, change to 2, upgrade to 3 and any other value to 4. An
        // index beyond img_'s images changes nothing.
        switch (type)
        {
            case HelpViewType.add: {
                img_.DrawImage( 0 );
                break;
            }
            case HelpViewType.breakdown: {
                img_.DrawImage(1);
                break;
            }
            case HelpViewType.change: {
                img_.DrawImage(2);
                break;
            }
            case HelpViewType.upgrade: {
                img_.DrawImage(3);
                break;
            }
            default: {
                img_.DrawImage(4);
                break;
            }
        }
    }

    /// <summary>
    /// Destroying the row removes it from items_, which ListViewHelpBoard watches to hide itself.
    /// </summary>
    public void onClickClose()
    {
        Destroy( gameObject );
    }
}
