// Stand-in for the Unity engine: namespaces the code only names in `using` (UnityEngine.Networking, UnityEngine.SocialPlatforms.Impl).
namespace UnityEngine.Networking { internal static class NamespacePlaceholder { } }
namespace UnityEngine.SocialPlatforms.Impl { internal static class NamespacePlaceholder { } }
