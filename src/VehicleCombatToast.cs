/*
 * Checks every frame whether a vehicle is ready to claim while no popup is open, showing a toast
 * with a fixed message if so and hiding it otherwise. Tapping the toast opens the vehicle yard
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;

using DorvaDex;
using TMPro;

public class VehicleCombatToast : MonoBehaviour
{
	[SerializeField] private Animator animator;
	[SerializeField] private SynTextMeshPro description;
	public bool ToastVisable;

    public void OnTapView()
    {
		VehicleYardPopup cp = ResourcePopup.StaticLoadAndOpenPopup<VehicleYardPopup>();
    }

    public void Update()
	{
		if ( Managers.Vehicle.IsVehicleReadyToClaim() && !DorvaDex.AbstractManagers.Popup.IsAnyPopupOpen() ) {
			// ToastVisable keeps the show call from repeating every frame, but the hide branch
			// runs on every frame.
			if(!ToastVisable){
				ShowToast( true, "A Ship has returned from battle!" );
			}
		}else{
			ShowToast( false, string.Empty );
		}
	}
	
	public void ShowToast( bool show, string text = "" )
	{
		ToastVisable = show;
		animator.SetBool( "show", show );
		description.text = text;
	}
}
