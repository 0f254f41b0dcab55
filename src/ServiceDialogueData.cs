/*
 * Holds one parsed dialogue line in read-only fields. It covers the message text, speaker, sound,
 * the object to highlight and how, and the object state to wait for before advancing. Every field
 * read in the JSON constructor is given a default in its parse call: empty strings, 0, None, or
 * zero vectors. Create builds a new instance from JSON through the IServiceData interface.
 */
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

public class ServiceDialogueData : ServiceData {
    public enum EFocusType {
        None,
        Pointer,
        ShadowCutout,
    }

    public enum EWaitType {
        None,
        ObjectOn,
        ObjectOff,
    }

    public readonly string          Message;
    /// <summary>
    /// A value of 0 or below means no speaker, and DialoguePopup then shows a caption box with no
    /// art.
    /// </summary>
    public readonly int             CharacterID;
    public readonly string          Sound;
    public readonly EFocusType      FocusType;
    /// <summary>
    /// Passed through Managers.ClientObject.GetObjectPath to get the path that GameObject.Find
    /// searches for.
    /// </summary>
    public readonly string          FocusObjectName;
    public readonly Vector2         FocusOffset;
    /// <summary>
    /// Sets the shadow cutout's size, while FocusOffset shifts both the pointer and the cutout from
    /// the focus point.
    /// </summary>
    public readonly Vector2         FocusSize;
    public readonly EWaitType       WaitType;
    public readonly string          WaitObjectName;
    
    public ServiceDialogueData() {}
    public ServiceDialogueData( JSONObject json ) {
        json.FieldValue( "message", out Message, string.Empty );
        json.FieldValue( "character", out CharacterID, 0 );
        json.FieldValue( "sound", out Sound, string.Empty );
        json.FieldValueEnum<EFocusType>( "focus_type", ref FocusType, EFocusType.None );
        json.FieldValue( "focus", out FocusObjectName, string.Empty );
        
        // Offsets and sizes come from separate x and y keys. For example, focus_offset_x 20 and
        // focus_offset_y -10 give a FocusOffset of (20, -10).
        float x, y;
        json.FieldValue( "focus_offset_x", out x, 0f );
        json.FieldValue( "focus_offset_y", out y, 0f );
        FocusOffset    = new Vector2( x, y );

        float width, height;
        json.FieldValue( "focus_size_x", out width, 0f );
        json.FieldValue( "focus_size_y", out height, 0f );
        FocusSize      = new Vector2( width, height );

        json.FieldValueEnum<EWaitType>( "wait_type", ref WaitType, EWaitType.None );
        json.FieldValue( "wait", out WaitObjectName, string.Empty );
    }

    public override IServiceData Create( JSONObject json ) {
        return new ServiceDialogueData( json );
    }
}
