public enum CombatTargetLane
{
	/// <summary>
	/// Implicit values from self 0 to commander 5; partner_lane has its own number despite matching
	/// partner.
	/// </summary>
	self, // The same lane as the sender
	other, // The lane opposite the sender
	partner, // The lane next to the sender
	partner_lane, // Same as partner
	all, // All recipients
	commander // Function performed by the commander
}
