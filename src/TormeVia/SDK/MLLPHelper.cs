namespace TormeVia.SDK
{
    public class MLLPHelper
    {
        //Define MLLP frame: start block 0x0B, end block 0x1C then carriage return 0x0D
        public const char StartBlock = '\u000B';
        public const char EndBlock = '\u001C';

        public static string CreateMLLPMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return message;
            }
            return StartBlock + message + EndBlock + "\r";
        }
    }
}
