/*
 * Identifies a booking by its number plus an optional split number.
 */
namespace dratelor.fibudoc.ClientPlugin.Model
{
    public class BookingKey
    {
        public int BookingNumber { get; set; }
        public int? BookingSplitNumber { get; set; }

    }
}
