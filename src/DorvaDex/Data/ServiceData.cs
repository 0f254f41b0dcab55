using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace DorvaDex.Data
{
	/// <summary>
	/// Base of the data read from server replies. The JSON readers build each value with
	/// new T().Create(json); by default Create calls the (JSONObject) constructor of the same
	/// class, public or not.
	/// </summary>
	public abstract class ServiceData : DataObject, IServiceData
	{
		public const string SYN_MSG_UPDATE_DATA = "UPDATED_DATA_TASKS";

		protected ServiceData() {
		}

		protected ServiceData(JSONObject json) {
		}

		public virtual IServiceData Create(JSONObject json) {
			ConstructorInfo constructor = GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, new System.Type[] { typeof(JSONObject) }, null);
			if (constructor == null)
				throw new MissingMethodException(GetType().FullName + " has no (JSONObject) constructor and does not override Create");
			try {
				return (IServiceData)constructor.Invoke(new object[] { json });
			}
			catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
