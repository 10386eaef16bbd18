// Stand-in for the GarviNix library: the link to the running main program. Plain stand-in: the
// main program is not part of this project, so what would be sent is written to the trace.
using GarviNix.TCP.Messages;
using GarviNix.Utility;

namespace GarviNix.TCP
{
    public class TCPClientWrapper
    {
        public static TCPClientWrapper Instance { get; } = new TCPClientWrapper();

        private TCPClientWrapper()
        {
        }

        public void SendMessage(TCPCommand command)
        {
            new Util().Write_Trace("TCPClientWrapper.SendMessage: " + command.Command + " " + command.Data);
        }
    }
}
