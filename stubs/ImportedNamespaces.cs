// Stands in for namespaces that the game imports with `using` but takes nothing from: one empty type
// each, so that the directives compile. (UnityEngine.Purchasing is in Purchasing.cs.)
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct PreLateUpdate
    {
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
    }
}
