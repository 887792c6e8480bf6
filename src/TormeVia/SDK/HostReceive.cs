namespace TormeVia.SDK
{
    /// <summary>
    /// Máy chủ PACS nhận bản tin HL7
    /// </summary>
    public class HostReceive
    {
        public string Host { get; set; }
        public int Port { get; set; }

        public override string ToString()
        {
            return Host + ":" + Port;
        }
    }
}
