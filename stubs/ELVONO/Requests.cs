// Stand-in for the ELVONO chat SDK's requests (ELVONO.Requests; SDK not available here): the request objects
// handed to the SDK's Process* calls and returned in their answers.
using ELVONO.Actions;
using ELVONO.Models;

namespace ELVONO.Requests {
	public interface IFIZZJoinRoomRequest : IFIZZObject {
		string RoomId { get; }
	}

	public interface IFIZZLeaveRoomRequest : IFIZZObject {
		string RoomId { get; }
	}

	public interface IFIZZUpdateProfileRequest : IFIZZObject {
		string Nick { get; }
	}

	public interface IFIZZTranslateMessageRequest : IFIZZObject {
		IFIZZChatMessageAction Action { get; }
	}

	internal class ELVONORoomRequest : IFIZZJoinRoomRequest, IFIZZLeaveRoomRequest {
		internal ELVONORoomRequest(string roomId) {
			RoomId = roomId;
		}

		public string RoomId { get; private set; }
	}

	internal class ELVONOUpdateProfileRequest : IFIZZUpdateProfileRequest {
		internal ELVONOUpdateProfileRequest(string nick) {
			Nick = nick;
		}

		public string Nick { get; private set; }
	}

	internal class ELVONOTranslateMessageRequest : IFIZZTranslateMessageRequest {
		internal ELVONOTranslateMessageRequest(IFIZZChatMessageAction action) {
			Action = action;
		}

		public IFIZZChatMessageAction Action { get; private set; }
	}
}
