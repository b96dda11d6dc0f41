/*
 * Phone_Object subtype that adds only a Text reference for a gold amount and inherits all lifetime
 * handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleModuleInfo : Phone_Object
{
    public Text gold_;
}
