/*
 * Carries the database session and the reason for a run; the same instance is passed to
 * ShouldExecute and to every rule and action executor called while running one policy.
 */
namespace BrariVan.Core.Rules
{
    public class RuleArgs
    {
        private BrariVan.Core.DataAccess.DBSession _dbSession;

        public BrariVan.Core.DataAccess.DBSession DBSession
        {
            get { return _dbSession; }
            set { _dbSession = value; }
        }

        private ExecutionReason _executionReason;

        public ExecutionReason ExecutionReason
        {
            get { return _executionReason; }
            set { _executionReason = value; }
        }

        ///<summary>
        /// the constructor takes a DBSession param and an ExecutionReason param.
        ///</summary>
        public RuleArgs(BrariVan.Core.DataAccess.DBSession dbSession, ExecutionReason executionReason)
        {
            _dbSession = dbSession;
            _executionReason = executionReason;
        }

    }
}
