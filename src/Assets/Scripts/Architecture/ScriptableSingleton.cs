/*
 * Base for ScriptableObject singletons. When nothing is cached, Instance loads an asset named
 * after T from Resources. Awake keeps the first instance; a later duplicate destroys only itself.
 * OnDestroy clears the cache only for the kept instance, calling OnSingletonDestroy first.
 */
using UnityEngine;

public abstract class ScriptableSingleton<T>: ScriptableObject where T: ScriptableSingleton<T> {

    private static T _instance;
    public static T Instance {
        get {
            if (_instance != null) 
                return _instance;
            _instance = Resources.Load<T>(typeof(T).Name);
            return _instance;
        }
    }

    protected virtual void Awake() {
        if (_instance == null)
            _instance = this as T;
        if (_instance != null && _instance != this) {
            Debug.LogErrorFormat("Instance {0} already exist! ", this);
            DestroyImmediate(this);
            return;    
        }
        Debug.LogFormat("Create Singleton {0}", this);
        OnSingletonInit();
    }

    protected virtual void OnDestroy() {
        if (_instance != this)
            return;
        OnSingletonDestroy();
        _instance = null;
        Debug.LogFormat("Destroy Singleton {0}", this);
    }

    protected virtual void OnSingletonInit() {
        
    }

    protected virtual void OnSingletonDestroy() {
        
    }
}
