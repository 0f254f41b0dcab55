/*
 * Generic MonoBehaviour base that keeps one static instance per derived type, claimed by the first
 * component of that type to run Awake.
 */
using UnityEngine;

namespace DorvaDex
{
	public class SynapseBehaviourSingleton<SingletonType> : MonoBehaviour where SingletonType : SynapseBehaviourSingleton<SingletonType>
	{
		#region Fields
		private static SingletonType instance;
		#endregion

		//---------------------------------------------------------------------------------

		#region Properties
		public static bool HasInstance { get { return instance != null; } }
		public static SingletonType Instance
		{
			get {
				return instance;
			}
		}
		#endregion
		
		//---------------------------------------------------------------------------------
		
		#region Base Overrides
		protected virtual void OnAwake() {}
		/// <summary>
		/// Later duplicates are destroyed at once, so OnAwake runs only on the component that
		/// became the instance.
		/// </summary>
		protected void Awake () {
			if ( instance == null ) {
				instance = this as SingletonType;
				OnAwake();
			}
			else if( instance.GetInstanceID() != this.GetInstanceID() ) {
		       DestroyImmediate(this);
		    }
		}
		
		protected virtual void OnDestroy() {
			// Only the current instance clears the static slot, so destroying a duplicate leaves
			// the instance in place.
			if( instance != null && instance.GetInstanceID() == this.GetInstanceID() ) {
				instance = null;
			}
		}
		#endregion
	}
}
