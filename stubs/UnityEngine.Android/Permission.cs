// Stand-in for Unity's Android permission API; callers only import the namespace.
namespace UnityEngine.Android
{
    public struct Permission { }
}
