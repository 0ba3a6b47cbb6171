namespace CynoNo.Domain.Xml
{
    /// <summary>
    /// One service region from the service's region list: its address and description.
    /// </summary>
    public class LAServerInfo
    {
        public string ServerURL { get; set; }

        public string ServierDescription { get; set; }
    }
}
