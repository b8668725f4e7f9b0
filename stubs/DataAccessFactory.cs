// Stand-in for the framework's factory of data access helpers.
namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Creates data access helpers.
    /// </summary>
    public static class DataAccessFactory
    {
        /// <summary>
        /// A new data access helper.
        /// </summary>
        public static DataAccess GetInstance()
        {
            return new DataAccess();
        }
    }
}
