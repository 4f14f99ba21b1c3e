/*
 * Pairs an Id of any object type with a Name string.
 */
namespace DM.Model
{
    public class ListItem
    {
        public object Id { get; set; }
        public string Name { get; set; }
    }
}
