/*
 * Declares callback signatures for reporting a success flag and for receiving raw incoming text.
 */
namespace TormeVia.SDK
{
    public delegate void MyEventHandler(bool success);

    public delegate void OnInCommingDataDelegate(string rawData);
}
