/*
 * Extends the base chat action with the kicked user's id and nick.
 */
using ELVONO.Models;

namespace ELVONO.Actions
{
    public interface IFIZZAppKickedUserAction : IFIZZAction, IFIZZObject
    {
        string KickedUserId { get; }
        string KickedUserNick { get; }
    }
}
