// Stand-in for the MyBox package's string extensions (the package is not available here).
namespace MyBox
{
    public static class MyString
    {
        public static string Bold(this string text) => $"<b>{text}</b>";
    }
}
