// Stand-in for UnityEngine.Assertions (Unity is not available here): the project imports the namespace
// and calls none of its members.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
