/*
 * Extends the base chat action with the rejected user's id and nick.
 */
using ELVONO.Models;

namespace ELVONO.Actions
{
    public interface IFIZZAdminRejectedRequestAction : IFIZZAction, IFIZZObject
    {
        string RejectedUserId { get; }
        string RejectedUserNick { get; }
    }
}
