using UnityEngine;
using System;
/// <summary>
/// Class that identifies a hierarchy should destroy a prefab attributed instance when the scene is loaded. So normally instances marked with this attribute, could be destroyed by singleton instances on scene load.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class SceneLoadShouldDestroyInstance : Attribute {
	/// <summary>
	/// A marker only; the singleton checks for its presence on the type.
	/// </summary>
	public SceneLoadShouldDestroyInstance () {
       
	}
}
/// <summary>
/// Class that sets the string name of a prefab hierarchy.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class PrefabAttribute : Attribute { 
    private string _name;
    
    /// <summary>
    /// Initializes a new instance of the PrefabAttribute class with the name "" (the type name is used then).
    /// </summary>
    public PrefabAttribute () {
        // An empty name makes the singleton load a Resources prefab named after the type.
        _name = string.Empty;
    }
    /// <summary>
    /// Initializes a new instance of the PrefabAttribute class with the specified name. If this attribute is placed on a class, GameEngineSingleton class will instantiate the prefab of this name and place it in the scene (only if its not already in the scene).
    /// </summary>
    public PrefabAttribute (string name) {
         _name = name;
    }
    
    /// <summary>
    /// Gets name of the prefab.
    /// </summary>
    public string Name {
        get { return _name; }
    }
}



/// <summary>
/// PrefabAttribute Singleton that supports scene object instances being automatically destroyed on scene load. 
/// With the option to use prefabs as singleton instances.
/// </summary>
public abstract class GameEngineSingleton<T> : MonoBehaviour where T : GameEngineSingleton<T> {
	
	/// <summary>
	/// One cached instance per closed type T, so each singleton subclass has its own.
	/// </summary>
	private static T _instance;
	/// <summary>
	/// Set only when the instance of this T receives OnApplicationQuit. From then on, Instance
	/// returns null instead of creating an object during shutdown.
	/// </summary>
	private static bool quitting = false;
    



    /// <summary>
    /// Gets whether the GameEngineSingleton has been instantiated.
    /// </summary>
    public static bool IsAwake {
        get { return _instance != null; }
    }
    /// <summary>
    /// Marks the application as quitting.
    /// </summary>
    void OnApplicationQuit() {
        quitting = true;
    }
    /// <summary>
    /// Initializes this singleton instance.
    /// </summary>
    public static void Initialize () {
        // Touching Instance forces the find, load or create steps to run now, rather than on first
        // use.
        T instance = Instance;
    }

    /// <summary>
    /// Empty placeholder method.
    /// </summary>
    public void DummyWarning () {
      
    }

    /// <summary>
    /// Tells whether singleton instance is instantiated.
    /// </summary>
    public static bool Instantiated () {
        return _instance != null; 
    }
    /// <summary>
    /// Gets the instance of this singleton, finding, loading or creating it when needed.
    /// </summary>
    public static T Instance {
        // The lookup order is: the cached instance, any active object of type T, a GameObject
        // named after the type, the same name with "(Clone)", a Resources prefab (only when
        // PrefabAttribute is present), and finally a new empty GameObject. T is fetched from or
        // added to whichever object is found.
        get {                                        
            Type type = typeof(T);
            if (_instance == null) {
 
                // Callers must handle null here, because after quit this returns null rather than
                // a new object.
                if(quitting) {
                    Debug.LogWarning("GameEngineSingleton: requested Instance while terminating "+type);
                    return null;
                }

                // Find any existing
                _instance = (T)FindObjectOfType(type);
                
                // No singleton yet, reserve it                
                if (_instance == null) {                                        
                    string name = type.ToString();
                    // A name match doesn't ensure the object holds T, so the component is added
                    // further down when it is missing.
                    GameObject obj = GameObject.Find(name);
                    
                    if (obj == null) {
                        obj = GameObject.Find(name+"(Clone)");
                        if(obj != null) {
                           
                        }
                    }
                    
                    // Still null? Not in hierarchy create it
                    if (obj == null) {
	                    bool definedPrefabClassAttribute = IsPrefabAttributeDefined(type);
	                    if(definedPrefabClassAttribute) {
	                    	string prefabName = GetPrefabAttributeName(type);
	                    	// Resources.Load returns null for a missing prefab, and Instantiate
	                    	// then throws. The exception is logged, and the empty GameObject
	                    	// fallback below takes over.
	                    	try {
                                if (prefabName != string.Empty) {
		                    		obj = (GameObject)Instantiate(Resources.Load(prefabName, typeof(GameObject)),Vector3.zero,Quaternion.identity);
		                    	} else{
		                    		obj = (GameObject)Instantiate(Resources.Load(name, typeof(GameObject)),Vector3.zero,Quaternion.identity);
		                    	}
		                    }
		                    catch(Exception e){
		                    	Debug.LogWarning("GameEngineSingleton: can't load the prefab of "+type+", "+e.Message);
		                    }
	                    }
                        
	                    if(obj == null) {
	                    	// Load error fallback. Create instance empty.
		                   	obj = new GameObject();
		                    	// Set properties
		                    obj.name = name;
		                }
                    }
                    
                    _instance = obj.GetComponent<T>();
                    
                    // Not prefab instance? Add this class to an existing gameobject?
                    if(_instance == null) {
                    	_instance = obj.AddComponent<T>();
                    }

                } else {
                    // This count check runs only when an existing T was found, not when one was
                    // just created.
                    int objs = FindObjectsOfType(type).Length;
                    if (objs > 1) {
                        Debug.LogError("Singleton: there are "+objs+" of "+type.Name);                        
                        throw new Exception("Too many ("+objs+") prefab singletons of type: " + type.Name); 
                    }
                }

                // should not get purged by scene loading
                if(!IsSceneLoadShouldDestroyInstanceAttributeDefined(type)) {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }

            return _instance;            
        }                
    }

    /// <summary>
    /// Determines whether the specified type is SceneLoadShouldDestroyInstance defined.
    /// </summary>
    /// <returns><c>true</c> if type is SceneLoadShouldDestroyInstance defined; otherwise, <c>false</c>.</returns>
    /// <param name="type">Type.</param>
    private static bool IsSceneLoadShouldDestroyInstanceAttributeDefined(Type type) {
        // The attribute is declared Inherited = true, but this lookup doesn't search base types.
        // Only the type itself counts.
        return Attribute.IsDefined(type, typeof(SceneLoadShouldDestroyInstance));   
    }

    /// <summary>
    /// Determines whether the specified type is <A>PrefabAttribute</A>.
    /// </summary>
    /// <returns><c>true</c> if the specified type is defined; otherwise, <c>false</c>.</returns>
    /// <param name="type">Type.</param>
    private static bool IsPrefabAttributeDefined(Type type) {
        return Attribute.IsDefined(type, typeof(PrefabAttribute));   
    }

    /// <summary>
    /// Gets the name of the <c>PrefabAttribute</c>.
    /// </summary>
    /// <returns>The <c>PrefabAttribute</c> name.</returns>
    /// <param name="type">Type.</param>
    private static string GetPrefabAttributeName(Type type) {
        // Returns an empty name when the attribute is missing, which the caller treats the same as
        // using the type name.
        PrefabAttribute classAttribute = (PrefabAttribute) Attribute.GetCustomAttribute(type, typeof(PrefabAttribute));
        if(classAttribute != null) {
        	return classAttribute.Name;
        }
        return string.Empty;
	}
}
/// <summary>
/// PrefabAttribute Singleton that inherits from Photon.MonoBehaviour and supports scene object instances being automatically destroyed on scene load. 
/// With the option to use prefabs as singleton instances.
/// </summary>
public abstract class GameEngineSingletonPhoton<T> : Photon.MonoBehaviour where T : Photon.MonoBehaviour {
	
	private static T _instance;
	/// <summary>
	/// Like the base singleton, this flag is per closed T and is set only by this T's own instance.
	/// </summary>
	private static bool quitting = false;
    



    /// <summary>
    /// Gets whether the GameEngineSingleton has been instantiated.
    /// </summary>
    public static bool IsAwake {
        get { return _instance != null; }
    }
    /// <summary>
    /// Marks the application as quitting.
    /// </summary>
    void OnApplicationQuit() {
        quitting = true;
    }
    /// <summary>
    /// Initializes this singleton instance.
    /// </summary>
    public static void Initialize () {
        T instance = Instance;
    }

    /// <summary>
    /// Empty placeholder method.
    /// </summary>
    public void DummyWarning () {
      
    }

    /// <summary>
    /// Tells whether singleton instance is instantiated.
    /// </summary>
    public static bool Instantiated () {
        return _instance != null; 
    }
    /// <summary>
    /// Gets the instance of this singleton, finding, loading or creating it when needed.
    /// </summary>
    public static T Instance {
        // Same lookup order as GameEngineSingleton.Instance: cache, find by type, find by name or
        // "(Clone)", Resources prefab, then an empty GameObject.
        get {                                        
            Type type = typeof(T);
            if (_instance == null) {
 
                if(quitting) {
                    Debug.LogWarning("GameEngineSingletonPhoton: requested Instance while terminating "+type);
                    return null;
                }

                // Find any existing
                _instance = (T)FindObjectOfType(type);
                
                // No singleton yet, reserve it                
                if (_instance == null) {                                        
                    string name = type.ToString();
                    GameObject obj = GameObject.Find(name);
                    
                    if (obj == null) {
                        obj = GameObject.Find(name+"(Clone)");
                        if(obj != null) {
                           
                        }
                    }
                    
                    // Still null? Not in hierarchy create it
                    if (obj == null) {
	                    bool definedPrefabClassAttribute = IsPrefabAttributeDefined(type);
	                    if(definedPrefabClassAttribute) {
	                    	string prefabName = GetPrefabAttributeName(type);
	                    	// A missing prefab makes Instantiate throw. The exception is
	                    	// logged, and an empty object is created instead.
	                    	try {
                                if (prefabName != string.Empty) {
		                    		obj = (GameObject)Instantiate(Resources.Load(prefabName, typeof(GameObject)),Vector3.zero,Quaternion.identity);
		                    	} else{
		                    		obj = (GameObject)Instantiate(Resources.Load(name, typeof(GameObject)),Vector3.zero,Quaternion.identity);
		                    	}
		                    }
		                    catch(Exception e){
		                    	Debug.LogWarning("GameEngineSingletonPhoton: can't load the prefab of "+type+", "+e.Message);
		                    }
	                    }
                        
	                    if(obj == null) {
	                    	// Load error fallback. Create instance empty.
		                   	obj = new GameObject();
		                    	// Set properties
		                    obj.name = name;
		                }
                    }
                    
                    _instance = obj.GetComponent<T>();
                    
                    // Not prefab instance? Add this class to an existing gameobject?
                    if(_instance == null) {
                    	_instance = obj.AddComponent<T>();
                    }

                } else {
                    int objs = FindObjectsOfType(type).Length;
                    if (objs > 1) {
                        Debug.LogError("GameEngineSingletonPhoton: there are "+objs+" of "+type.Name);                        
                        throw new Exception("GameEngineSingletonPhoton:Too many ("+objs+") prefab singletons of type: " + type.Name); 
                    }
                }

                // should not get purged by scene loading
                if(!IsSceneLoadShouldDestroyInstanceAttributeDefined(type)) {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }

            return _instance;            
        }                
    }

    /// <summary>
    /// Determines whether the specified type is SceneLoadShouldDestroyInstance defined.
    /// </summary>
    /// <returns><c>true</c> if type is SceneLoadShouldDestroyInstance defined; otherwise, <c>false</c>.</returns>
    /// <param name="type">Type.</param>
    private static bool IsSceneLoadShouldDestroyInstanceAttributeDefined(Type type) {
        return Attribute.IsDefined(type, typeof(SceneLoadShouldDestroyInstance));   
    }

    /// <summary>
    /// Determines whether the specified type is <A>PrefabAttribute</A>.
    /// </summary>
    /// <returns><c>true</c> if the specified type is defined; otherwise, <c>false</c>.</returns>
    /// <param name="type">Type.</param>
    private static bool IsPrefabAttributeDefined(Type type) {
        return Attribute.IsDefined(type, typeof(PrefabAttribute));   
    }

    /// <summary>
    /// Gets the name of the <c>PrefabAttribute</c>.
    /// </summary>
    /// <returns>The <c>PrefabAttribute</c> name.</returns>
    /// <param name="type">Type.</param>
    private static string GetPrefabAttributeName(Type type) {
        PrefabAttribute classAttribute = (PrefabAttribute) Attribute.GetCustomAttribute(type, typeof(PrefabAttribute));
        if(classAttribute != null) {
        	return classAttribute.Name;
        }
        return string.Empty;
	}
}
