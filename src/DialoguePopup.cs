/*
 * Shows one dialogue line at a time. Populate enables the canvas, sets the text, picks a caption
 * box or speech bubble, loads a hero model when the speaker changes, fades the screen shadow and
 * starts up to two coroutines. SetUpFocus finds a named scene object, may pan the map camera to
 * it, may restrict input to it, and keeps a pointer or shadow cutout over it every frame. Wait
 * watches another object turn on or off. Either coroutine, or a tap after half a second, sets
 * isReadyToAdvance, which callers poll through DialogueController. Failures set wasAborted and
 * Error instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class DialoguePopup : UIBehaviour {
    /// <summary>
    /// Alpha the shadow fades up to. FadeShadowIn treats any alpha at or above 0.1 as already
    /// shown.
    /// </summary>
    const float kShadowAlpha            = 0.65f;

    [SerializeField] Image                  screenShadow;
    [SerializeField] GameObject             artSlot;
    [SerializeField] Camera                 artSlotCamera;    
    [SerializeField] RectTransform          messageRoot;
    [SerializeField] GameObject             messageAnchor;
    [SerializeField] Image                  messageBackground;
    [SerializeField] Sprite                 speechBubble;
    [SerializeField] Sprite                 captionBox;
    [SerializeField] SynTextMeshPro         messageText;
    [SerializeField] Vector2[]              messagePositions        = null;   
    [SerializeField] Transform              pointer                 = null;
    [SerializeField] RectTransform          shadowCutout            = null;
    [SerializeField] Image                  shadowCutoutVignette    = null;
    [SerializeField] Animator               artslotAnimator         = null;

    /// <summary>
    /// Time of the last Populate. Starting at negative infinity makes Time.time minus startTime
    /// infinite, so OnTap succeeds before any line has been shown.
    /// </summary>
    float                                       startTime           = float.NegativeInfinity;
    bool                                        isReadyToAdvance    = true;
    /// <summary>
    /// Speaker of the previous line, where 0 means none. A positive CharacterID that differs from
    /// it reloads the art and replays the line's sound.
    /// </summary>
    int                                         prevHeroID          = 0;
    bool                                        wasAborted          = false;
    /// <summary>
    /// Handles kept so the coroutines can be stopped. Populate stops both of them, while Hide stops
    /// only the focus one.
    /// </summary>
    IEnumerator                                 focusCoroutine      = null;
    IEnumerator                                 waitCoroutine       = null;

    enum EMessageBackground {
        CaptionBox,
        SpeechBubble,
    }

    /// <summary>
    /// Countdown advanced once per Tick by Time.deltaTime, except while any scene is loading. Tick
    /// returns false once elapsed reaches duration. For example, a duration of 1.5 at a steady 60
    /// fps allows about 90 ticks before returning false.
    /// </summary>
    class Timer {
        readonly float duration;
        float elapsed;

        public Timer( float duration ) {
            this.duration   = duration;
            this.elapsed    = 0f;
        }

        public bool Tick() {
            if ( elapsed >= duration ) {
                return false;
            }
            if ( !DorvaDex.ExtendedSceneManager.IsAnySceneLoading ) {
                elapsed += Time.deltaTime;
            }
            return true;
        }

        public void Reset() {
            elapsed = 0f;
        }
    }

    public Canvas     Canvas              { get; private set; }
    public bool       IsReadyToAdvance    { get { return isReadyToAdvance; } }
    public bool       WasAborted          { get { return wasAborted; } }
    public DialogueController.EError     Error               { get; private set; }

    /// <summary>
    /// Canvas is the nearest parent Canvas, which DialogueController.IsDialogueActive also reads.
    /// Disabling it here makes the popup start closed until Populate runs.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        Canvas              = GetComponentInParent<Canvas>();
        Canvas.enabled      = false;
        artSlotCamera.enabled = false;
    }

    public void OnTap() {
        // Taps within 0.5 seconds of Populate are ignored. For example, with Populate at time
        // 10.0, a tap at 10.3 does nothing and a tap at 10.6 sets ready.
        if ( Time.time - startTime > 0.5f ) {
            isReadyToAdvance = true;
        }
    }

    public void Hide() {
        // Ends the performance report that Populate began. Clearing readiness here means a hidden
        // popup reports not ready until a tap or a new line finishes.
        Managers.Performance.EndReporting("dialogue_popup");
        Canvas.enabled = false;
        artSlotCamera.enabled = false;
        wasAborted = false;
        isReadyToAdvance = false;
        SetRestrictedInput( null );
        StopSetUpFocus();
    }

    public void Populate( ServiceDialogueData line ) {
        Managers.Performance.BeginReporting("dialogue_popup");
        Canvas.enabled              = true;
        startTime                   = Time.time;
        isReadyToAdvance            = false;
        wasAborted                  = false;

        // An empty Message hides the whole text box. The punch scale and the emphasis formatting
        // run only when there is text.
        messageRoot.gameObject.SetActive( !string.IsNullOrEmpty( line.Message ) );
        if ( messageRoot.gameObject.activeSelf ) {            
            iTween.PunchScale( messageAnchor, Vector3.one * 0.2f, 0.5f );
            messageText.text    = FormatUtils.FormatStringWithEmphasis( line.Message, "#993bd4", true );
        }

        // A CharacterID of 0 or below is narration: it uses the caption box and shows no art.
        // Resetting prevHeroID to 0 makes the next speaker reload its art.
        if ( line.CharacterID <= 0 ) {
            prevHeroID                  = 0;
            artSlotCamera.enabled       = false;
            artSlot.gameObject.SetActive( false );
            messageBackground.sprite    = captionBox;
        } else {
            messageBackground.sprite    = speechBubble;
            // Art, sound and the animator's "new" flag change only on a speaker switch.
            // Consecutive lines from one character keep the loaded model. The art slot is
            // deactivated and reactivated before the load.
            if ( prevHeroID != line.CharacterID ) {
                prevHeroID                  = line.CharacterID;

                if ( !string.IsNullOrEmpty( line.Sound ) ) {
                    Managers.Audio.PlaySound( "SFX/" + line.Sound );
                }                

                artSlotCamera.enabled       = true;

                artSlot.gameObject.SetActive( false );
                artSlot.gameObject.SetActive( true );

                LoadArt( line.CharacterID, false );

                artslotAnimator.SetBool( "new", true );
            } else {
                artslotAnimator.SetBool( "new", false );
            }
        }

        pointer.gameObject.SetActive( false );
        shadowCutout.gameObject.SetActive( false );

        // Stops any focus loop from the previous line; its pointer and cutout were hidden just
        // above.
        if ( focusCoroutine != null ) {
            StopCoroutine( focusCoroutine );
        }
        
        // With no focus, the shadow blocks raycasts only while a message is shown. The message box
        // is also forced to the positive-x side.
        if ( line.FocusType == ServiceDialogueData.EFocusType.None ) {
            SetRestrictedInput( null );
            if ( !string.IsNullOrEmpty( line.Message ) ) {
                screenShadow.raycastTarget = true;
                FadeShadowIn();
            } else {
                screenShadow.raycastTarget = false;
                FadeShadowOut();
            }

            Vector3 v = messageRoot.anchoredPosition3D;
            messageRoot.anchoredPosition3D = new Vector3( Mathf.Abs( v.x ), v.y, v.z );
        } else {
            // ShadowCutout keeps the shadow faded in, and SetUpFocus later shows the cutout.
            // Pointer fades the shadow out.
            if ( line.FocusType == ServiceDialogueData.EFocusType.ShadowCutout ) {
                FadeShadowIn();
            } else {
                FadeShadowOut();
            }

            focusCoroutine = SetUpFocus( line );
            StartCoroutine( focusCoroutine );

        }

        // Places the art camera on the same side as the message's current position. SetUpFocus may
        // later move the message with CorrectMessagePositioning without moving this camera.
        CorrectArtSlotPositioning();

        if ( waitCoroutine != null ) {
            StopCoroutine( waitCoroutine );
            waitCoroutine = null;
        }
        // Without a WaitType, readiness comes only from OnTap, from restricted-input activation,
        // or from losing the focus object.
        if ( line.WaitType != ServiceDialogueData.EWaitType.None ) {
            waitCoroutine = Wait( line );
            StartCoroutine( waitCoroutine );
        }
    }

    /// <summary>
    /// flipped mirrors the model by the sign of localScale.x. The load callback also plays
    /// CelebrationIdle on the first Animator found under the loaded model.
    /// </summary>
    private void LoadArt( int cardID, bool flipped = false ) {        
        if ( artSlot != null ) {
            Managers.Card.LoadHeroModel( artSlot, cardID, (Transform art) => {
                Vector3 scale = art.localScale;
                scale.x = flipped ? -1 : 1;
                art.localScale = scale;
                Animator animator = art.GetComponentInChildren<Animator>();
                animator.CrossFade( "CelebrationIdle", 0.2f );
                return;
            } );
        }
    }

    /// <summary>
    /// Passed as the restricted-input callback, and also called by SetUpFocus when its target
    /// disappears. Stopping the focus coroutine here ends pointer tracking.
    /// </summary>
    void RestrictedInputActivated()
    {        
        StopSetUpFocus();
        isReadyToAdvance = true;
    }
    
    /// <summary>
    /// A null obj clears any restriction. Otherwise input is limited to obj, with
    /// RestrictedInputActivated as the callback.
    /// </summary>
    void SetRestrictedInput( GameObject obj ) {
        if ( obj == null ) {
            SynapseInputModule.current.SetRestrictedInput( null, null );
        } else {
            SynapseInputModule.current.SetRestrictedInput( obj, RestrictedInputActivated );
        }
    }

    /// <summary>
    /// Only sets the flags that callers poll and lifts the input restriction. It stops no coroutine
    /// and leaves the canvas enabled; the focus coroutine yields break itself after calling it.
    /// </summary>
    public void Abort( string abortMessage, DialogueController.EError error ) {
        wasAborted  = true;
        Error       = error;
        SetRestrictedInput( null );
    }

    void StopSetUpFocus()
    {
        if ( focusCoroutine != null ) {
            StopCoroutine( focusCoroutine );
        }
    }

    IEnumerator SetUpFocus( ServiceDialogueData line ) {
        string      focusPath           = Managers.ClientObject.GetObjectPath( line.FocusObjectName );
        Camera      focusObjectCamera   = null;

        // A RectTransform uses the midpoint of its bottom-left and top-right world corners; for
        // example, corners (0,0) and (100,50) give (50,25). Any other transform is mapped through
        // viewport space. The camera used is the last enabled camera found that renders the
        // object's layer and sees a unit box at its position, falling back to the canvas camera.
        // That choice is cached in focusObjectCamera for later frames.
        Func<Transform, Vector3> GetFocusPosition = (Transform t) => {
            RectTransform rect = t as RectTransform;
            if ( rect != null ) {
                Vector3[] wcorners = new Vector3[4];
                rect.GetWorldCorners( wcorners );
                return ( wcorners[0] + wcorners[2] ) / 2f;
            }

            if ( focusObjectCamera == null ) {
                Camera[] cameras    = FindObjectsOfType<Camera>();
                foreach ( Camera c in cameras ) {
                    if ( c == null ) {
                        continue;
                    }
                    if ( !c.enabled ) {
                        continue;
                    }
                    if ( c.IsInCullingMask( t.gameObject ) && c.IsInFrustrum( new Bounds( t.position, Vector3.one ) ) ) {
                        focusObjectCamera   = c;
                    }
                }
                if ( focusObjectCamera == null ) {
                    focusObjectCamera = Canvas.worldCamera;
                }
            }            
            Vector3 screenpos = focusObjectCamera.WorldToViewportPoint( t.position );
            return Canvas.worldCamera.ViewportToWorldPoint( screenpos );
        };        

        //brief delay for finding the focus object
        Timer timer = new Timer( 1.5f );
        // Calls GameObject.Find once per frame. If the path is still missing after 1.5 seconds of
        // non-loading time, the line aborts with NotFound.
        GameObject focusObject      = null;
        focusObjectCamera           = null;
        while ( focusObject == null ) {
            if ( !timer.Tick() ) {
                Abort( string.Format( "Unable to find focus object '{0}'", focusPath ), DialogueController.EError.NotFound );
                yield break;
            }
            focusObject = GameObject.Find( focusPath );
            yield return null;
        }

        // pan the camera if it is a follower
        bool useFollower    = focusObject ? focusObject.GetComponent<WorldToCanvasFollower>() : false;
        // When the object has a WorldToCanvasFollower, a MapCameraController is present, and the
        // pan starts, the coroutine waits 0.3 seconds before continuing.
        if ( useFollower ) {
            MapCameraController camController = FindObjectOfType<MapCameraController>();
            if ( camController ) {
                camController.TweenPanTo( focusObject.transform.position );
                yield return new WaitForSeconds( 0.3f );
            }
        }

        // Pointer lines stop the shadow from blocking raycasts and restrict input to the found
        // object. For follower objects, placement then targets the follower's canvas object rather
        // than the world object.
        if ( line.FocusType == ServiceDialogueData.EFocusType.Pointer ) {
            screenShadow.raycastTarget = false;
            SetRestrictedInput( focusObject );

            if ( useFollower ) {
                focusObject = focusObject.GetComponent<WorldToCanvasFollower>().follower.gameObject;
            }
        } else {
            screenShadow.raycastTarget = true;
            SetRestrictedInput( null );
        }

        // Allows another 1.5 seconds for the object to become active before aborting with
        // Inactive.
        timer.Reset();
        while ( !focusObject.activeInHierarchy ) { //try to wait for ui to appear
            if ( !timer.Tick() ) {
                Abort( string.Format( "Focus object '{0}' is not active in hierarchy", focusPath ), DialogueController.EError.Inactive );
                yield break;
            }
            yield return null;
        }

        ScrollRect scrollRect = focusObject.GetComponentInParent<ScrollRect>();
        if ( scrollRect != null ) {
            // Scrolls an enclosing ScrollRect so the focus object comes into view before the
            // pointer is placed.
            scrollRect.ScrollToTransform( focusObject.transform, 1f, iTween.EaseType.linear, 0.5f, 0.5f );
        }

        pointer.gameObject.SetActive( line.FocusType == ServiceDialogueData.EFocusType.Pointer );
        shadowCutout.gameObject.SetActive( line.FocusType == ServiceDialogueData.EFocusType.ShadowCutout );

        if ( line.FocusType == ServiceDialogueData.EFocusType.Pointer || line.FocusType == ServiceDialogueData.EFocusType.ShadowCutout ) {
            // The pointer is mirrored on an axis when it lies within 300 units of the popup's
            // right or bottom edge. For example, with a width of 1920 it flips horizontally when x
            // is above 660; with a height of 1080 it flips vertically when y is below -240. The
            // flip is computed once, not per frame.
            float             tooCloseDistance  = 300f;
            RectTransform     popupRect         = (RectTransform)transform;
            Transform         anchor            = focusObject.transform;

            pointer.position = GetFocusPosition( anchor );
            pointer.localScale = new Vector3(
                pointer.localPosition.x > popupRect.rect.width  * 0.5 - tooCloseDistance ? -1 : 1,
                pointer.localPosition.y < popupRect.rect.height * -0.5 + tooCloseDistance ? -1 : 1,
                1f );

            CorrectMessagePositioning();

            timer.Reset();
            // Loops every frame until the coroutine is stopped or aborts. The OffScreen check
            // starts only after 1.5 seconds, and then aborts if the pointer's local position lies
            // outside the popup rect.
            while ( true ) {
                if ( anchor == null || !anchor.gameObject.activeInHierarchy ) {
                    RestrictedInputActivated(); //clear any restriction; we've lost the object
                    SetRestrictedInput( null );
                }

                if ( !timer.Tick() ) {
                    if ( !popupRect.rect.Contains( pointer.localPosition ) ) {
                        Abort( string.Format( "Focus object '{0}' is not on screen", focusPath ), DialogueController.EError.OffScreen );
                        yield break;
                    }
                }

                Vector3 anchorPosition = GetFocusPosition( anchor );
                pointer.position = anchorPosition + new Vector3( line.FocusOffset.x, line.FocusOffset.y, 0f );
                // Zeroes local z so the pointer stays on the popup plane even when the point came
                // from a world camera.
                pointer.localPosition = new Vector3( pointer.localPosition.x, pointer.localPosition.y, 0f );


                shadowCutout.position = anchorPosition + new Vector3( line.FocusOffset.x, line.FocusOffset.y, 0f );
                // FocusSize sets the cutout's size. The same FocusOffset shifts both the pointer
                // and the cutout.
                shadowCutout.sizeDelta = line.FocusSize;
                CorrectMessagePositioning();

                yield return null;
            }
        }
    }

    /// <summary>
    /// ObjectOff waits until the object is missing or inactive; ObjectOn waits until it exists and
    /// is active. Both look up the path every frame and have no timeout. Either way,
    /// isReadyToAdvance is set when the wait ends.
    /// </summary>
    IEnumerator Wait( ServiceDialogueData line ) {
        string waitObjectPath   = null;
        GameObject waitObject   = null;

        switch ( line.WaitType ) {
        case ServiceDialogueData.EWaitType.ObjectOff:
            waitObjectPath = Managers.ClientObject.GetObjectPath( line.WaitObjectName );
            while ( (waitObject = GameObject.Find( waitObjectPath ) ) != null && waitObject.activeInHierarchy ) {
                yield return null;
            }
            break;

        case ServiceDialogueData.EWaitType.ObjectOn:
            waitObjectPath = Managers.ClientObject.GetObjectPath( line.WaitObjectName );
            while ( (waitObject = GameObject.Find( waitObjectPath )) == null || !waitObject.activeInHierarchy ) {
                yield return null;
            }
            break;
        }

        isReadyToAdvance = true;
    }

    /// <summary>
    /// Puts the message on the side opposite the pointer, keeping its magnitude. A pointer x above
    /// 0 gives the message negative x; otherwise it gets positive x.
    /// </summary>
    void CorrectMessagePositioning() {
        Vector3 v = messageRoot.anchoredPosition3D;
        if ( pointer.localPosition.x > 0f ) {
            messageRoot.anchoredPosition3D = new Vector3( -Mathf.Abs( v.x ), v.y, v.z );
        } else {
            messageRoot.anchoredPosition3D = new Vector3( Mathf.Abs( v.x ), v.y, v.z );
        }
    }

    /// <summary>
    /// Moves the art camera to the same side as the message.
    /// </summary>
    void CorrectArtSlotPositioning() {
        Vector3 v = artSlotCamera.transform.localPosition;
        if ( messageRoot.anchoredPosition3D.x > 0f ) {
            artSlotCamera.transform.localPosition = new Vector3( Mathf.Abs( v.x ), v.y, v.z );
        } else {
            artSlotCamera.transform.localPosition = new Vector3( -Mathf.Abs( v.x ), v.y, v.z );
        }
    }

    /// <summary>
    /// Called by iTween's onupdate. It gives the shadow and the cutout vignette the same color:
    /// screenShadow's color with the given alpha.
    /// </summary>
    void SetShadowAlpha( float alpha ) {
        Color col = screenShadow.color.WithAlpha( alpha );
        shadowCutoutVignette.color = col;
        screenShadow.color = col;
    }

    public void FadeShadowIn() {
        // Returns early when alpha is already 0.1 or more, so repeated calls do not restart the
        // tween. The fade always starts from 0, not from the current alpha.
        if ( screenShadow.color.a >= 0.1f ) {
            return;
        }
        iTween.ValueTo( gameObject, iTween.Hash(
            "to", kShadowAlpha,
            "from", 0f,
            "time", 0.4f,
            "onupdate", "SetShadowAlpha",
            "onupdatetarget", gameObject ) );
    }

    public void FadeShadowOut() {
        // Returns early only at alpha 0. The fade always starts from kShadowAlpha, so a fade-out
        // from a partial alpha jumps up first.
        if ( screenShadow.color.a <= 0f ) {
            return;
        }
        iTween.ValueTo( gameObject, iTween.Hash(
            "to", 0f,
            "from", kShadowAlpha,
            "time", 0.4f,
            "onupdate", "SetShadowAlpha",
            "onupdatetarget", gameObject ) );
    }
}
