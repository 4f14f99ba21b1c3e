/*
 * Holds one shared set of document list criteria that the repositories read when building
 * requests. GetInstance creates it lazily with Active status, an empty folder, zero count, a start
 * date above MinValue and DateTo at MinValue. So by default DATEFROM is sent and DATETO is not.
 * Callers change the criteria by setting properties on the shared instance.
 */
using System;

namespace DM.Tools
{
    public class DocumentFilter
    {
        public enum StatusItem
        {
            Active,
            Done
        }

        private static DocumentFilter _instance;

        private DocumentFilter() { }

        public static DocumentFilter GetInstance()
        {
            if(_instance == null)
            {
                _instance = new DocumentFilter
                {
                    Status = StatusItem.Active,
                    InControl = 0,
                    Folder = "",
                    DateFrom = new DateTime(1970, 1, 2),
                    DateTo = DateTime.MinValue,
                    Count = 0
                };
            }

            return _instance;
        }

        public StatusItem Status { get; set; }
        public bool HelperExec { get; set; }
        public int InControl { get; set; }
        public string Folder { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public int Count { get; set; }
    }
}
