// Stand-in for the IDComponent library: shared parameter types.
namespace IDComponent.Utility
{
    public static class GlobalType
    {
        public struct StructParams
        {
            public string sPassword;
        }
    }
}
