// These namespaces are imported by the scripts; each needs a type to exist.
namespace Model.UI { internal static class NamespaceMarker { } }
namespace com.tornevex.tortavia.main.model.login { internal static class NamespaceMarker { } }
namespace management { internal static class NamespaceMarker { } }
namespace VELDERALog { internal static class NamespaceMarker { } }
namespace ZEvent { internal static class NamespaceMarker { } }
