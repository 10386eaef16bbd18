// Stand-in for the GarviNix library: one message to the running main program.
namespace GarviNix.TCP.Messages
{
    public class TCPCommand
    {
        public TCPCommand(Commands command, string data)
        {
            Command = command;
            Data = data;
        }

        internal Commands Command { get; }

        internal string Data { get; }
    }
}
