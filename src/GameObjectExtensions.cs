/*
 * Returns a GameObject's name, or "null" for a missing or destroyed object.
 */
using UnityEngine; 

public static class GameObjectExtensions { 
  public static string NullSafeName( this GameObject obj ) { 
    return obj == null ? "null" : obj.name;  
  } 
}
