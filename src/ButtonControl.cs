/*
 * Stores a Button_Type in button_key_ and has a private OnClick that switches on a type, but every
 * case is empty, so a call changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ButtonControl : MonoBehaviour {
    
	public Button_Type button_key_ = Button_Type.Button_Type_Login;

    // Use this for initialization
    void Start () {
	}

    void OnClick(Button_Type type)
    {
        switch (type)
        {
            case Button_Type.Button_Type_Login:
                {
                    
                    break;
                }

            case Button_Type.Button_Type_GameStart:
                break;

            case Button_Type.Button_Type_GameExit:
                break;
        }
    }
}
