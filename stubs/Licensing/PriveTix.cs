// Stand-in of the licence library (AlvinixLicensing), written for this project. It always refuses:
// no key, setting or date makes a licence valid.
using PX.Data;

namespace AlvinixLicensing
{
    public static class PriveTix
    {
        public static bool CheckLicense(PXGraph graph, string code) => false;
    }
}
