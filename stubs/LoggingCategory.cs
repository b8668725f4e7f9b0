// Stand-in for the framework's logging category.
namespace BrariVan.Utility.Common.Logging
{
    /// <summary>
    /// A named category that log lines are written under.
    /// </summary>
    public class LoggingCategory
    {
        private string _name;

        /// <summary>
        /// Creates a category with its name.
        /// </summary>
        public LoggingCategory(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The category's name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
