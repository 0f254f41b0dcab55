// Namespaces that scripts import but take no type from; each needs one type to exist.

namespace DorvaDex.Actions
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.Analytics
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.Animation
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.Audio
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.Core
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.Digital.Vectors
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.Events
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.Extensions
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.MilaNex
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.SynDebug
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.UI
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.UIHelper
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.Utility
{
	internal static class NamespaceMarker {
	}
}

namespace DorvaDex.Utils
{
	internal static class NamespaceMarker {
	}
}
