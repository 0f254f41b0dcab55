/*
 * Extends the base chat action with a list of the removed users' room data.
 */
using System.Collections.Generic;
using ELVONO.Models;

namespace ELVONO.Actions
{
    public interface IFIZZAppRemovedUserAction : IFIZZAction, IFIZZObject
    {
        List<ELVONORoomUserData> RemovedUsers { get; }
    }
}
