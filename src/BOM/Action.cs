namespace BrariVan.Core.BOM.Rules
{
    /// <summary>
    /// An action of a rule; its name selects the action executor.
    /// </summary>
    public class Action
    {
        private int _id;
        private string _name;
        private bool _isEnabled = true;

        /// <summary>
        /// The id given by the datastore.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The name; the action executor is the one named after it.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// False when the action is not to run.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
    }
}
