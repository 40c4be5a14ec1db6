/*
 * Holds one APDU command string paired with a response string; both can be changed after
 * construction through public properties.
 */
namespace VelveNix.Loader
{
    public class LoaderApduCommand
    {
        public LoaderApduCommand(string command,string response)
        {
            Command = command;
            Response = response;
        }

        public string Command
        {
            get;
            set;
        }
        public string Response
        {
            get;
            set;
        }
    }
}
