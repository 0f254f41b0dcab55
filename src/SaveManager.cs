/*
 * Keeps a string-keyed dictionary of save values in one file under Unity's persistent data path,
 * read and written through Serializer. Startup loads the file and falls back to an empty
 * dictionary. Every indexer write and Shutdown save the whole dictionary. Startup must run before
 * the indexer is used, because saveData stays null until then.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DorvaDex.Data;

using DorvaDex.AbstractManagers;

public class SaveManager : AbstractManager 
{
    Dictionary<string, object> saveData;

    public static string SAVE_PATH
    {
        get { return Application.persistentDataPath + "/fullsave_data.dat"; }
    }

    public object this[string key]
    {
        set
        {
            saveData[key] = value;
            Save();
        }
        get
        {
            // A missing key gives null instead of throwing, so callers cannot tell an absent key
            // from a stored null.
            return saveData.ContainsKey(key) ? saveData[key] : null;
        }
            

        
    }

	public override void  PreInit() {}

	public override void Startup() 
	{
        saveData = Serializer.Load<Dictionary<string, object>>(SAVE_PATH);
        if (saveData == null)
            saveData = new Dictionary<string, object>();

        _status = TManagerStatus.Started;
	}

	public override void Shutdown()
	{
        Save();
        _status = TManagerStatus.Shutdown;
	}


    public void Save()
    {
        Serializer.Save<Dictionary<string, object>>(SAVE_PATH, saveData);
    }

    [ContextMenu("Delete Save")]
    public void Delete()
    {
        // After the file is deleted, an empty dictionary is written back, so a save file exists
        // again afterwards.
        File.Delete(SAVE_PATH);
        saveData = new Dictionary<string, object>();
        Save();
    }
}
