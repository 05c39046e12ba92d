/*
 * Maps a DateTime property to a database datetime column for NHibernate. Reads mark the loaded
 * value as local time. Writes strip fractional seconds and the kind before handing the value to
 * the built-in DateTime type. The remaining members treat values as immutable.
 */
using System;

using NHibernate;
using NHibernate.Engine;
using NHibernate.SqlTypes;
using NHibernate.Type;
using NHibernate.UserTypes;



namespace cyravik.Data.NHibernateHelper
{
    public class FlexibleLocalDateTimeType : IUserType
    {
        public SqlType[] SqlTypes => new[] { SqlTypeFactory.DateTime };
        public Type ReturnedType => typeof(DateTime);
        public bool IsMutable => false;

        public object NullSafeGet(System.Data.Common.DbDataReader rs, string[] names, ISessionImplementor session, object owner)
        {
            // Reads the first column through NHibernate's built-in DateTime type, and a database
            // NULL is returned as null.
            var value = NHibernateUtil.DateTime.NullSafeGet(rs, names[0], session, owner);
            if (value == null) return null;

            var dt = (DateTime)value;
            // The value is tagged Local without shifting the clock time, so the stored wall time
            // is read as local time.
            return DateTime.SpecifyKind(dt, DateTimeKind.Local);
        }

        public void NullSafeSet(System.Data.Common.DbCommand cmd, object value, int index, ISessionImplementor session)
        {
            if (value == null)
            {
                NHibernateUtil.DateTime.NullSafeSet(cmd, null, index, session);
            }
            else
            {
                var dt = (DateTime)value;
                // Rebuilding from parts drops fractional seconds and the kind, so 10:15:30.750 Utc
                // is written as 10:15:30 with no time-zone conversion.
                var clean = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, DateTimeKind.Unspecified);
                NHibernateUtil.DateTime.NullSafeSet(cmd, clean, index, session);
            }
        }

        /// <summary>
        /// DateTime is an immutable value type, so copying, caching and merging return the value
        /// itself.
        /// </summary>
        public object DeepCopy(object value) => value;
        public object Replace(object original, object target, object owner) => original;
        public int GetHashCode(object x) => x?.GetHashCode() ?? 0;
        public bool Equals(object x, object y) => object.Equals(x, y);
        public object Assemble(object cached, object owner) => cached;
        public object Disassemble(object value) => value;
    }
}
