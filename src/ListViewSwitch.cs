using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ListView with no behaviour of its own.
/// </summary>
public class ListViewSwitch : ListView {


	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
	}

}
