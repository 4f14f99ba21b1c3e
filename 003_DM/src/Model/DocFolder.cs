/*
 * Holds a folder's code, name and count, read from the CODE, NAME and COUNT JSON keys. The empty
 * constructor leaves the strings null and Count at zero. The other constructor sets all three.
 */
using Newtonsoft.Json;

namespace DM.Model
{
    public class DocFolder
    {
        public DocFolder()
        {

        }

        public DocFolder(string code, string name, int count)
        {
            this.Code = code;
            this.Name = name;
            this.Count = count;
        }

        [JsonProperty("NAME")]
        public string Name { get; set; }

        [JsonProperty("CODE")]
        public string Code { get; set; }

        [JsonProperty("COUNT")]
        public int Count { get; set; }
    }
}
