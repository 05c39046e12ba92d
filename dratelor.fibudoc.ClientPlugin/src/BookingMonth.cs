/*
 * Pairs a month number with its name; ToString returns only the name, so text conversion shows the
 * name.
 */
namespace dratelor.fibudoc.ClientPlugin
{
    class BookingMonth
    {
        internal BookingMonth(int month, string monthName)
        {
            Month = month;
            MonthName = monthName;
        }
       public int Month;
        public string MonthName;
        public override string ToString()
        {
            return MonthName;
        }
    }
}
