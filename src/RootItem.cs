/*
 * Plain data holders for a driving item, a login result and a user, plus integer codes for a
 * driving item's state; apart from one helper that returns a fixed initial date, the classes only
 * store values.
 */
namespace BRARERIX
{
    using System;

    public class DrivingItem
    {
        public int Id { get; set; }

        public DateTime DrivingDay { get; set; }

        public string Distribution { get; set; }

        public string Route { get; set; }

        public string Tour { get; set; }

        public string Description { get; set; }

        public DateTime PrepareTime { get; set; }

        public DateTime DepartureTime { get; set; }

        public DateTime EndTime { get; set; }

        public int State { get; set; }

        public string Comment { get; set; }

        // Date initialisierung
        public DateTime GetInitDate()
        {
            // Builds the same fixed date, 1 January 1753, as a new value on each call, so callers
            // can give date fields a shared starting value.
            return new DateTime(1753, 1, 1);
        }

    }

    /// <summary>
    /// Values of DrivingItem.State: not yet reported, reported as in order, reported with problems.
    /// </summary>
    public static class TourStateTypes
    {
        public const int TourStatePending = 0;
        public const int TourStateOk = 1;
        public const int TourStateError = 2;
    }

    public class LoginItem
    {
        public int Id { get; set; }

        public string Token { get; set; }

    }

    public class UserItem
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string Name { get; set; }

        public int Level { get; set; }
    }

}
