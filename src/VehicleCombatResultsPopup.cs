/*
 * Shows a vehicle combat result. Populate switches victory and defeat visuals and button text,
 * hides the claim button, builds a one-entry XP list and plays MUSIC_COMBAT_VICTORY for either
 * outcome. ShowItems shows the item list, and a second later ItemsShown shrinks it; when the
 * shrink completes, iTween calls ShowCards, which swaps to the hero list filled from the XP list.
 * OnCloseStats reaches ShowCards through a delayed Invoke instead. OnClose grants the listed
 * shards and navigates to the hideout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class VehicleCombatResultsPopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Vehicle Combat Result Popup"; } }

	[SerializeField] private string VictoryButtonText = "Continue";
	[SerializeField] private string DefeatButtonText = "Continue";

	[SerializeField] private float CardPopulatingTime = 2.0f;
	[SerializeField] GameObject Victory;
	[SerializeField] GameObject Defeat;
	[SerializeField] private Image Spokes;
	[SerializeField] private Image splash;
	[SerializeField] TextMeshProUGUI ClaimButtonLabel;
	[SerializeField] GameObject ClaimButton;

    [SerializeField] DataList HeroList;
    [SerializeField] DataList ItemList;
	[SerializeField] AnimationCurve ac;

    float timer = 0;
    /// <summary>
    /// Lets OnCloseStats act only once after each Populate.
    /// </summary>
    int closeAttempts = 0;
	List<CombatResultsPopup.HeroXPData> xpList;

	[SerializeField] Animator StatsAnimator;

	public void Populate( bool isWinner )
	{
        closeAttempts = 0;

		Victory.SetActive( isWinner );
		Defeat.SetActive( !isWinner );

		// Spokes is optional and shown only on a win. The other referenced objects are used
		// without null checks.
		if( Spokes )
		{
			Spokes.enabled = isWinner;
		}

		splash.color = isWinner ? Color.white : Color.black;


		ClaimButtonLabel.text = isWinner ? VictoryButtonText : DefeatButtonText;

		ClaimButton.SetActive( false );

		// A fixed single entry with XP 1. OnClose grants shards from this list, so Populate must
		// run before OnClose.
		xpList = new List<CombatResultsPopup.HeroXPData>()
		{
			new CombatResultsPopup.HeroXPData(){ XP = 1, CardData = new ServiceCardData( 7, 1 ) }
		};

		Managers.Audio.PlaySound(AudioKeys.MUSIC_COMBAT_VICTORY);
	}

    void ShowItems()
    {
        if( ItemList )
        {
            ItemList.gameObject.SetActive( true );
            // Fills the item list from an empty list over CardPopulatingTime seconds.
            ItemList.PopulateOver( new List<ServiceUserItemData>(), CardPopulatingTime );
        }
        
        if( HeroList )
        {
            HeroList.gameObject.SetActive( false );
        }

		ClaimButton.SetActive( true );

        StartCoroutine( ItemsShown() );
    }

    IEnumerator ItemsShown()
    {
        yield return new WaitForSeconds( 1f );
        // When the 0.25-second shrink to zero finishes, iTween calls ShowCards by name on this
        // object.
        iTween.ScaleTo( ItemList.gameObject, iTween.Hash( "scale", Vector3.zero, "time", 0.25f, "oncomplete", "ShowCards", "oncompletetarget", gameObject ) );
    }

    void ShowCards()
    {
        if( HeroList )
        {
            HeroList.gameObject.SetActive( true );
            HeroList.PopulateOver( xpList, CardPopulatingTime );
        }
        
        if( ItemList )
        {
            ItemList.gameObject.SetActive( false );
        }

        ClaimButton.SetActive( true );
    }

    public void OnCloseStats()
    {
        if( closeAttempts == 0 )
        {
            closeAttempts++;
            StatsAnimator.SetTrigger("Disable");
            // ShowCards runs by name 0.5 seconds after the Disable trigger is set.
            Invoke( "ShowCards", 0.5f );
        }
    }

	public void OnClose()
	{
        // Each entry adds its XP as shards to its card's unit. xpList stays null until Populate
        // has run.
        foreach ( CombatResultsPopup.HeroXPData xp in xpList ) {
            Managers.Deck.AddCardShards( xp.CardData.UnitID, xp.XP );
        }
        
		Managers.Display.NavigateTo( TScreen.Hideout );
        ClaimButton.SetActive( false );
    }
}
