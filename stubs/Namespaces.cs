// Stand-ins for libraries that the scripts only import (a `using` must resolve; no type of theirs is used).
// Each namespace holds one internal marker type, which never clashes with a type of the same name elsewhere.

namespace DG.Tweening {
	internal static class NamespaceMarker {
	}
}

namespace Prime31 {
	internal static class NamespaceMarker {
	}
}

namespace AsmodeeNet.Foundation {
	internal static class NamespaceMarker {
	}
}

namespace Midgard.Feathers {
	internal static class NamespaceMarker {
	}
}

namespace Midgard.Scripting {
	internal static class NamespaceMarker {
	}
}

namespace Midgard.Events {
	internal static class NamespaceMarker {
	}
}

namespace SynRTL {
	internal static class NamespaceMarker {
	}
}

namespace SynciLib {
	internal static class NamespaceMarker {
	}
}

namespace Stores {
	internal static class NamespaceMarker {
	}
}

namespace Cute.Evveza.UI {
	internal static class NamespaceMarker {
	}
}

namespace ALF.GameDataSchema2 {
	internal static class NamespaceMarker {
	}
}

namespace AsmSynEngine {
	internal static class NamespaceMarker {
	}
}

namespace Database {
	internal static class NamespaceMarker {
	}
}

namespace Services {
	internal static class NamespaceMarker {
	}
}

namespace SynapseUI {
	internal static class NamespaceMarker {
	}
}

namespace Synapse.GameData {
	internal static class NamespaceMarker {
	}
}

namespace SynUtils {
	internal static class NamespaceMarker {
	}
}

namespace SynCode.AR {
	internal static class NamespaceMarker {
	}
}

namespace DevelopmentFiles.synapse.Server {
	internal static class NamespaceMarker {
	}
}

namespace UnityEngine.Assertions {
	internal static class NamespaceMarker {
	}
}

namespace UnityEngine.Purchasing {
	internal static class NamespaceMarker {
	}
}

namespace RealtimeBattle {
	internal static class NamespaceMarker {
	}
}
