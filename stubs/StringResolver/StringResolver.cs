// Stand-in for the SNMP plug-in's hidden-string resolver (StringResolver.ResolveString), whose
// table is not part of this project. It decodes nothing: it returns the number itself as invariant
// text, so option keys stay distinct and round-trip, and the hidden defaults must be set by the user.
using System.Globalization;

namespace Sysavik.PelroTec.Plugins.SNMP
{
    public static class StringResolver
    {
        public static string ResolveString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
