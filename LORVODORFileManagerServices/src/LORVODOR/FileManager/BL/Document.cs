using System.Collections.Generic;

namespace LORVODOR.FileManager.BL
{
    /// <summary>
    /// A JSON:API answer of the licence server: its data, or the errors that it reports.
    /// </summary>
    public class Document<T>
    {
        public T Data { get; set; }
        public List<Error> Errors { get; set; } = new();
    }

    public class Error
    {
        public string Title { get; set; }
        public string Detail { get; set; }
        public string Code { get; set; }
    }

    public class Machine
    {
        public string Id { get; set; }
    }
}
