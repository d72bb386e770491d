/*
 * Lazily creates one instance per type T through reflection on first access to Instance, guarded
 * by a double-checked lock.
 */
using System;
using System.Reflection;

public class Singleton<T> where T : class
{
    private static object _lock = new object();

    /// <summary>
    /// volatile lets the unlocked null check see a fully published instance from other threads.
    /// </summary>
    private static volatile T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        ConstructorInfo ctor = null;
                        ctor = typeof(T).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                                      new Type[0], null);
                        // Only private or protected parameterless constructors pass; public and
                        // internal ones end in an exception.
                        if (ctor == null || ctor.IsAssembly)
                            throw new Exception(string.Format("A private or protected constructor is missing for '{0}'.", typeof(T).Name));

                        _instance = (T)ctor.Invoke(null);
                    }
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Clears the shared static instance, so the next Instance access builds a new one; it does not
    /// call Clear.
    /// </summary>
    public void DestroyInstance()
    {
        _instance = null;
    }

    /// <summary>
    /// 清除（Finalize method）
    /// </summary>
    public virtual void Clear()
    {
        throw new NotImplementedException("Clear methods is not implemented");
    }
}
