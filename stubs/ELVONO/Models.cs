// Stand-in for the ELVONO chat SDK's data models (ELVONO.Models; SDK not available here): a room with its
// action history, a room member and a user profile, as the in-memory chat keeps them.
using System.Collections.Generic;
using ELVONO.Actions;
using ELVONO.ELVONOEnum;

namespace ELVONO.Models {
	public interface IFIZZObject {
	}

	public interface IFIZZSticker : IFIZZObject {
		string StickerId { get; }
		string Name { get; }
	}

	public class ELVONORoom : IFIZZObject {
		internal readonly HashSet<string> Members = new HashSet<string>();

		public ELVONORoom(string roomId, ELVONORoomType roomType) {
			RoomId = roomId;
			RoomType = roomType;
			ActionList = new List<IFIZZAction>();
		}

		public string RoomId { get; private set; }
		public ELVONORoomType RoomType { get; private set; }
		/// <summary>The room's history, oldest first.</summary>
		public List<IFIZZAction> ActionList { get; private set; }
	}

	public class ELVONORoomUserData : IFIZZObject {
		public ELVONORoomUserData(string userId, string nick) {
			UserId = userId;
			Nick = nick;
		}

		public string UserId { get; private set; }
		public string Nick { get; private set; }
	}

	public class ELVONOUserProfile : IFIZZObject {
		public ELVONOUserProfile(string userId, string nick, string avatar) {
			UserId = userId;
			Nick = nick;
			Avatar = avatar;
		}

		public string UserId { get; private set; }
		public string Nick { get; internal set; }
		/// <summary>Avatar picture address; empty when the user has none.</summary>
		public string Avatar { get; internal set; }
	}
}
