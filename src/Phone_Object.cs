/*
 * Base for scene objects managed by Object_Manager, identified by key_ and type_. ActiveObject can
 * start a timer that calls Delete after life_time_ seconds. Delete stops that timer and hands the
 * object back to Object_Manager together with force_destory_.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class Phone_Object : MonoBehaviour
{
    public int key_ { get; set; }
    public Phone_Object_Type type_ { get; set; }
    public bool force_destory_ = false;
    /// <summary>
    /// A value of zero or less means no automatic expiry.
    /// </summary>
    public float life_time_ = -1;
    private Coroutine life_coroutine_;

    public void Delete()
    {
        if (null != this.life_coroutine_)
        {
            this.StopCoroutine(this.life_coroutine_);
        }

        MonoSingleton<Object_Manager>.Instance.DeleteObject(this.key_, this.force_destory_);
    }
    public virtual void DisablePhoneObject()
    {
    }
    public void Destory_Phone_Object()
    {
        // Destroys the GameObject three seconds later by invoking Object_Destroy by name.
        Invoke("Object_Destroy", 3f);
    }

    public void Object_Destroy()
    {
        Destroy(gameObject);
    }

    public void ActiveObject()
    {
        if (this.life_time_ <= 0)
        {
            return;
        }


        this.life_coroutine_ = this.StartCoroutine("Life_Check");
    }
    IEnumerator Life_Check()
    {
        yield return new WaitForSeconds(this.life_time_);
        // Cleared before Delete so that Delete doesn't stop the coroutine it is running from.
        this.life_coroutine_ = null;
        this.Delete();
    }
}
