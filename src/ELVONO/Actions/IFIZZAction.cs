namespace ELVONO.Actions
{
    public interface IFIZZAction : ELVONO.Models.IFIZZObject
    {
        ELVONO.ELVONOEnum.ELVONOActionType ActionType { get; }
        string Nick { get; }
        string UnixTimeStamp { get; }
        string RoomId { get; }
        /// <summary>
        /// UserId and ElvonoUserId are separate strings, as are ClientActionId and ActionId below.
        /// </summary>
        string UserId { get; }
        string ElvonoUserId { get; }
        string ClientActionId { get; }
        string ActionId { get; }
        bool IsSelfAction { get; }
        ELVONO.ELVONOEnum.ELVONOActionState DeliveryState { get; }
    }
}
