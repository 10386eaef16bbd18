// Stand-in for the BriveDorModels library: saved credentials of a network share.
namespace BriveDorModels
{
    public class MapDriveUNCInfo
    {
        public string UNCPath { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
