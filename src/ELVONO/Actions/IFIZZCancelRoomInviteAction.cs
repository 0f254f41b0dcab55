/*
 * Extends the base chat action with the invited user's id and nick.
 */
using ELVONO.Models;

namespace ELVONO.Actions
{
    public interface IFIZZCancelRoomInviteAction : IFIZZAction, IFIZZObject
    {
        string InviteUserId { get; }
        string InviteUserNick { get; }
    }
}
