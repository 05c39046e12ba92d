using System.Collections.Generic;
using cyravik.Data.Dal;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.Constraints
{
    /// <summary>
    /// Provides methods for managing and interacting with constraint items in a session context.
    /// </summary>
    /// <remarks>This class encapsulates logic for retrieving constraints and their associated items from a data
    /// session. It is typically used in business scenarios where access to constraint configuration is required, such as
    /// workflow processing or rule enforcement. All operations are performed within the context of the provided session and
    /// user session information.</remarks>
    public class BusinessConstritems
	{

		private ISession _session;

		private IList<Objecttypedefinition> _fieldListForUserType = null;

		private Data.Dal.Objects _userDvObject = null;

		private Usersessions _activeUserSession = null;

		protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

		public BusinessConstritems(ISession session, Usersessions activeUserSession)
		{
			// The session belongs to the caller. This class never opens, commits or closes it.
			_session = session;
			_activeUserSession = activeUserSession;
		}

        /// <summary>
        /// Retrieves the constraint associated with the specified constraint ID.
        /// </summary>
        /// <param name="constrId">The unique identifier of the constraint to retrieve.</param>
        /// <returns>The constraint object corresponding to the specified constraint ID, or null if no matching constraint is
        /// found.</returns>
		internal Constr GetConstr(int constrId)
        {
            // UniqueResult returns null when no row matches and throws when more than one row
            // matches the id.
            var crit = _session.CreateCriteria(typeof(Constr));
            crit.Add(Restrictions.Eq(nameof(Constr.Constrid), constrId));
            return crit.UniqueResult<Constr>();
        }

        /// <summary>
        /// Retrieves a list of constraint items associated with the specified constraint, ordered by constraint and
        /// position.
        /// </summary>
        /// <param name="constr">The constraint whose items are to be retrieved. Cannot be null.</param>
        /// <returns>A list of constraint items for the specified constraint, ordered first by constraint and then by position.</returns>
		internal IList<Constritems> GetConstrItems(Constr constr)
        {
            var crit = _session.CreateCriteria(typeof(Constritems));
            // nameof(Constr) yields "Constr", so this only works while the mapped association
            // property on Constritems has the same name as its type.
            crit.Add(Restrictions.Eq(nameof(Constr), constr));

            crit.AddOrder(Order.Asc(nameof(Constr)));
            // Position decides the sequence of the items inside the constraint.
            crit.AddOrder(Order.Asc(nameof(Constritems.Position)));
            return crit.List<Constritems>();
        }

    }
}
