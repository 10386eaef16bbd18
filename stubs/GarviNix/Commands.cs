// Stand-in for the GarviNix library: commands sent to the running main program.
namespace GarviNix.TCP
{
    public enum Commands
    {
        /// <summary>
        /// Open the activity of a backup set; the data is the backup set name.
        /// </summary>
        GETACTIVITYBU_BSET
    }
}
