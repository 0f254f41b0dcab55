public enum CombatTargetRow
{
	/// <summary>
	/// Aliased names such as partner_row, both and infront still get their own numbers, from self 0
	/// to commander 12.
	/// </summary>
	self, // The same rank as the sender
	other, // The rank opposite the sender
	partner, // The rank next to the sender
	partner_row, // Same as partner
	all, // All recipients
	both, // Functionally identical to all
	back, // For all lanes, the back rank
	front, // For all lanes, the front rank
	backmost, // The rearmost slot directly behind the sender
	frontmost, // The foremost slot directly in front of the sender
	behind, // Only the slot directly behind the sender
	infront, // Identical to frontmost
	commander // Function performed by the commander
}
