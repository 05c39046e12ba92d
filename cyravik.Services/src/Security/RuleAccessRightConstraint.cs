/*
 * Plain data holders pairing an access-right value and object type id with a rule (dtoConstr); the
 * derived constraint adds serialized criteria bytes and a processed flag, with no logic of its
 * own.
 */
using ServiceStack;
using cyravik.Contract.Dto;

namespace cyravik.Services.Security
{
    public class RuleAccessRightElement
    {
        public int AccessRight
        {
            get;
            set;
        }

        public int ObjectTypeId
        {
            get;
            set;
        }

        public dtoConstr Constr
        {
            get;
            set;
        }
    }

    public class RuleAccessRightConstraint : RuleAccessRightElement
    {
        public byte[] SerializedRuleCriteria
        {
            get;
            set;
        }

        public bool IsProcessed
        {
            get;
            set;
        }
    }
}
