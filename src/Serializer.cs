/*
 * Reads and writes objects as files with BinaryFormatter. Load returns null when the file is
 * missing, fails to deserialize or holds another type, logging any exception; Save lets exceptions
 * through.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine; 

public class Serializer
{
	public static T Load<T>( string filename ) where T : class {
		if (File.Exists(filename))
		{
			try
			{
				using (Stream stream = File.OpenRead(filename))
				{
					BinaryFormatter bf = new BinaryFormatter();
					return bf.Deserialize(stream) as T;
				}
			}
			catch(Exception ex)
			{
				Debug.LogError(ex.Message); 
			}
		}
		return null; 
	}

	public static void Save<T>( string filename, T data) where T : class {
		using (Stream stream = File.OpenWrite(filename))
		{
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(stream, data);
		}
	}
}
