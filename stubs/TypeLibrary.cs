// Stand-in for the host program's TypeLibrary: only the chart type that NMapClass keeps a list of.
namespace TypeLibrary
{
    public class TypeDefine
    {
        public class retChart
        {
        }
    }
}
