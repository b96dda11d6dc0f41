/*
 * Lazily resolves one shared T on the first Instance read: an existing T in the loaded scene is
 * reused, otherwise a new one is built.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    //클래스의 인스턴스 타입헹ㄷ ㅏ클래스를 조회할수잇게만듬
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (null == instance)
            {
                instance = FindObjectOfType(typeof(T)) as T;
                //씬에 만들어진 manager 가 없을경우
                if (instance == null)
                {
                    instance = new GameObject("@" + typeof(T).ToString(), typeof(T)).GetComponent<T>();
                    // Only an instance created here survives scene loads; one found in a scene
                    // does not get this call.
                    DontDestroyOnLoad(instance);
                }

            }

            return instance;
        }
    }
}
