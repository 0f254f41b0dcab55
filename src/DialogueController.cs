/*
 * Singleton front for one DialoguePopup. ShowPopup fills or hides the popup and broadcasts whether
 * it is now hidden. The read-only properties expose the popup's canvas state, advance readiness,
 * abort flag and error, so callers can poll dialogue progress.
 */
using UnityEngine;

public class DialogueController : DorvaDex.SynapseBehaviourSingleton<DialogueController> {
    [SerializeField] DialoguePopup    Popup             = null;

    bool                              showingDialoguePopup;

    public enum EError {
        None,
        NotFound,
        Inactive,
        OffScreen,
        ConfirmationOpened,
        EscapeButton,
    }

    public bool       IsDialogueActive  { get { return Popup.Canvas.enabled; } }
    public bool       IsReadyToAdvance  { get { return Popup.IsReadyToAdvance; } }
    public bool       WasAborted        { get { return Popup.WasAborted; } }
    public EError     Error             { get { return Popup.Error; } }
    public bool       DialogueShowing   { get { return showingDialoguePopup; } }

    public void ShowPopup( ServiceDialogueData dialogue )
    {
        if ( dialogue == null ) {
            Popup.Hide();
            showingDialoguePopup = false;
        } else {        
            Popup.Populate( dialogue );
            showingDialoguePopup = true;
        }

        // Broadcasts on both paths: true after a hide and false after a populate.
        Messenger<bool>.Broadcast( "DIALOGUE_POPUP_HIDDEN", !showingDialoguePopup );
    }

    public void Abort( string abortMessage, EError error )
    {
        // Aborts are dropped when the popup is missing or inactive, so Error keeps its previous
        // value.
        if ( Popup != null && Popup.IsActive() ) {
            Popup.Abort( abortMessage, error );
        }
    }
}
