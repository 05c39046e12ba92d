/*
 * Describes one index folder to transfer: ID, display name and path.
 */
namespace cyravik.Services.Maintenance.Index
{
    public class OldIndex
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string RepositoryPath { get; set; }
    }
}
