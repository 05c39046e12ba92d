/*
 * Delegate type for database information events, carrying sender and GlobalInformationEventArgs.
 */
using cyravik.Contract.Common;

namespace cyravik.Services.Maintenance.Database
{
    public delegate void DatabaseInformationEventHandler(object sender, GlobalInformationEventArgs e);
}//of namespace Database
