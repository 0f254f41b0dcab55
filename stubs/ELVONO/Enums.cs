// Stand-in for the ELVONO chat SDK's enums (ELVONO.ELVONOEnum; SDK not available here).
namespace ELVONO.ELVONOEnum {
	public enum ELVONOActionType {
		ActionChatMessage,
		ActionSticker,
		ActionJoinRoom,
		ActionLeaveRoom
	}

	public enum ELVONOActionState {
		ActionStatePending,
		ActionStateSent,
		ActionStatePublished,
		ActionStateFailed
	}

	public enum ELVONORoomType {
		RoomTypeDefault,
		RoomTypeTransientRoom
	}

	public enum FIZZSDKEnvironment {
		FIZZSDKSandboxEnvironment,
		FIZZSDKProductionEnvironment
	}

	public enum ELVONOChatMessageTranslationState {
		ChatMessageTranslationStateNone,
		ChatMessageTranslationStateTranslating,
		ChatMessageTranslationStateTranslated,
		ChatMessageTranslationStateTranslationError
	}
}
