/*
 * Process-wide login state, starting logged out with an empty user name.
 */
namespace DaldaLix
{
    public static class Globals
    {
        public static bool IsLoggedIn { get; set; } = false;
        public static string LoggedUser { get; set; } = string.Empty;
    }

}
