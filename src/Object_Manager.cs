using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the objects and effects of each Phone_Object_Type from the prefab
/// Prefabs/Object/<type name>, keyed above 0. Deleted objects go back to a pool (deactivated under
/// this manager) and are reused with a new key, unless the delete is forced.
/// </summary>
public class Object_Manager : MonoSingleton<Object_Manager>
{
    const string prefab_path_ = "Prefabs/Object/";

    int last_key_ = 0;
    Dictionary<int, Phone_Object> objects_ = new Dictionary<int, Phone_Object>();
    Dictionary<Phone_Object_Type, List<Phone_Object>> pool_ = new Dictionary<Phone_Object_Type, List<Phone_Object>>();

    public GameObject Create(Phone_Object_Type type)
    {
        Phone_Object phone_object = null;
        List<Phone_Object> pool;
        if( pool_.TryGetValue( type, out pool ) )
        {
            // An object destroyed with a parent while pooled is skipped.
            while( pool.Count > 0 && null == phone_object )
            {
                phone_object = pool[pool.Count - 1];
                pool.RemoveAt( pool.Count - 1 );
            }
        }

        if( null == phone_object )
        {
            GameObject prefab = Resources.Load<GameObject>( prefab_path_ + type.ToString() );
            if( null == prefab )
            {
                Debug.LogError( "Object_Manager prefab not found : " + type.ToString() );
                return null;
            }

            GameObject instance = Instantiate( prefab );
            phone_object = instance.GetComponent<Phone_Object>();
            if( null == phone_object )
            {
                Destroy( instance );
                return null;
            }
            phone_object.type_ = type;
        }

        phone_object.key_ = ++last_key_;
        objects_.Add( phone_object.key_, phone_object );
        phone_object.gameObject.SetActive( true );
        return phone_object.gameObject;
    }

    /// <summary>
    /// Creates an effect at the parent's origin; a life time above 0 deletes it when it runs out.
    /// Returns its key, or 0 when none was made.
    /// </summary>
    public int AttachEffect(Phone_Object_Type type, GameObject parent, float life_time = -1f, bool force_destroy = false)
    {
        GameObject effect = Create( type );
        if( null == effect )
        {
            return 0;
        }

        effect.transform.SetParent( parent.transform );
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;

        Phone_Object phone_object = effect.GetComponent<Phone_Object>();
        phone_object.life_time_ = life_time;
        phone_object.force_destory_ = force_destroy;
        phone_object.ActiveObject();
        return phone_object.key_;
    }

    public Phone_Object FindObject(int key)
    {
        Phone_Object phone_object;
        if( objects_.TryGetValue( key, out phone_object ) && phone_object )
        {
            return phone_object;
        }
        return null;
    }

    /// <summary>
    /// A key that is unknown or already deleted is ignored.
    /// </summary>
    public void DeleteObject(int key, bool force_destroy = false)
    {
        Phone_Object phone_object;
        if( !objects_.TryGetValue( key, out phone_object ) )
        {
            return;
        }

        objects_.Remove( key );
        if( null == phone_object )
        {
            return;
        }

        phone_object.DisablePhoneObject();
        if( force_destroy )
        {
            Destroy( phone_object.gameObject );
            return;
        }

        phone_object.gameObject.SetActive( false );
        phone_object.transform.SetParent( transform );

        List<Phone_Object> pool;
        if( !pool_.TryGetValue( phone_object.type_, out pool ) )
        {
            pool = new List<Phone_Object>();
            pool_.Add( phone_object.type_, pool );
        }
        pool.Add( phone_object );
    }

    public void DeleteAllObject()
    {
        foreach( int key in new List<int>( objects_.Keys ) )
        {
            Phone_Object phone_object = objects_[key];
            DeleteObject( key, phone_object && phone_object.force_destory_ );
        }
    }
}
