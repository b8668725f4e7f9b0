// Stand-in for the framework's data access helper: the date conversion the Rules component uses.
using System;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Helpers for values read from the database.
    /// </summary>
    public class DataAccess : IDisposable
    {
        /// <summary>
        /// Turns a date read from the database into local time; isUniversal tells that it is stored in UTC.
        /// </summary>
        public DateTime ToLocalDateTime(DateTime value, bool isUniversal)
        {
            if (isUniversal)
            {
                return DateTime.SpecifyKind(value, DateTimeKind.Utc).ToLocalTime();
            }
            return DateTime.SpecifyKind(value, DateTimeKind.Local);
        }

        /// <summary>
        /// Holds nothing to let go.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
