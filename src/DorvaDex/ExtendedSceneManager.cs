/*
 * Reports whether any scene in SceneManager's list is still loading, meaning not yet loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


namespace DorvaDex
{
	public class ExtendedSceneManager : SceneManager
	{
		public static bool IsAnySceneLoading {
			get {
				for ( int i = 0; i < sceneCount; ++i ) {
					if ( !GetSceneAt(i).isLoaded ) { return true; }
				}
				return false; 
			}
		}
	}
}
