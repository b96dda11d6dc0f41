/*
 * Started from Start, an endless coroutine asks Object_Manager for a level-up effect object every
 * second. It parents that object under this transform, placed at this object's own local position
 * with unit scale. If the object has a LevelupEffect, it draws a random level from 0 to 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestCode : MonoBehaviour
{
    private void Start()
    {
        this.StartCoroutine("test");
    }
    private void Update()
    {
    }

    private IEnumerator test()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            GameObject levelup_obj = MonoSingleton<Object_Manager>.Instance.Create(Phone_Object_Type.Object_Levelup);

            // A null result skips only this tick; the loop tries again a second later.
            if (null == levelup_obj)
            {
                continue;
            }

            // This object's local position is read before reparenting and reused as the child's
            // local offset.
            Vector3 pos = this.transform.localPosition;
            levelup_obj.transform.SetParent(this.transform);
            levelup_obj.transform.localPosition = pos;
            levelup_obj.transform.localScale = new Vector3(1f, 1f, 1f);
            LevelupEffect lv_fx = levelup_obj.GetComponent<LevelupEffect>();
            if (lv_fx)
            {
                // The int overload of Random.Range excludes its max, so the level is 0, 1, 2 or 3.
                lv_fx.DrawLevelup(Random.Range(0, 4));
            }
        }
    }
}
