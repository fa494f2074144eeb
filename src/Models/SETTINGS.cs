/*
 * Name and value pairs stored as text; callers must parse VALUE themselves.
 */
namespace FreightApp.Models
{
    public class SETTINGS
    {
        public int ID { get; set; }
        public string NAME { get; set; }
        public string VALUE { get; set; }
    }
}
