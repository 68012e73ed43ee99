/*
 * Returns the name of a XAML file as a constant string.
 */
namespace Strings
{
    internal static class StringTable
    {
        public static string GetString1()
        {
            return "MainWindow.xaml";
        }
    }
}
