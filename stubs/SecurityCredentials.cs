// Stand-in for the framework's caller credentials.
namespace BrariVan.Core.Credential
{
    /// <summary>
    /// The credentials of the calling user.
    /// </summary>
    public class SecurityCredentials
    {
        private string _userName;

        /// <summary>
        /// Creates the credentials of a user.
        /// </summary>
        public SecurityCredentials(string userName)
        {
            _userName = userName;
        }

        /// <summary>
        /// The user's name.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
    }
}
