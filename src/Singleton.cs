/// <summary>
/// Gives T one shared instance, made on first access.
/// </summary>
public class Singleton<T> where T : class, new()
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (null == instance)
                instance = new T();
            return instance;
        }
    }
}
