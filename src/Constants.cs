/*
 * Shared API base address and Basic-auth credentials read by RestService.
 */
namespace BRARERIX
{
    public static class Constants
    {
        public static string BaseAddressAPI = "http://tourserver.example:8000/api/";
        public static string Username = "<username>";
        public static string Password = "<password>";
    }
}
