using System;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Admin.BackgroundTasks.Performance
{
    /// <summary>
    /// One sample: the time and a value per product (key: folder name with '.' replaced by '-').
    /// </summary>
    public class PerformanceTimeValue
    {
        public DateTime Time { get; set; }
        public Dictionary<string, object> Values { get; set; }
    }

    /// <summary>
    /// The samples collected by the performance task, per data type, kept for the last hour.
    /// </summary>
    public class PerformanceData
    {
        private static readonly PerformanceData _instance = new PerformanceData();
        private static readonly TimeSpan _keep = TimeSpan.FromHours(1);

        private readonly Dictionary<PerformanceDataTypes, List<PerformanceTimeValue>> _values = new Dictionary<PerformanceDataTypes, List<PerformanceTimeValue>>();

        private PerformanceData()
        {
        }

        /// <summary>
        /// The samples of this process.
        /// </summary>
        public static PerformanceData ReadPerformanceData()
        {
            return _instance;
        }

        public void Add(PerformanceDataTypes type, PerformanceTimeValue value)
        {
            lock (_values)
            {
                List<PerformanceTimeValue> list;
                if (!_values.TryGetValue(type, out list))
                {
                    list = new List<PerformanceTimeValue>();
                    _values.Add(type, list);
                }
                list.Add(value);
                list.RemoveAll(v => v.Time < value.Time - _keep);
            }
        }

        public List<PerformanceTimeValue> Get(PerformanceDataTypes type)
        {
            lock (_values)
            {
                List<PerformanceTimeValue> list;
                return _values.TryGetValue(type, out list) ? list.ToList() : new List<PerformanceTimeValue>();
            }
        }
    }
}
