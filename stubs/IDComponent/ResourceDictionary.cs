// Stand-in for the IDComponent library: the table of fixed resource names, shared with GarviNix.
namespace IDComponent.AppResource
{
    /// <summary>
    /// IDComponent's name for GarviNix.AppResource.ResourceDictionary; Resources is the shared table.
    /// </summary>
    public class ResourceDictionary : GarviNix.AppResource.ResourceDictionary
    {
        private ResourceDictionary()
        {
        }
    }
}
