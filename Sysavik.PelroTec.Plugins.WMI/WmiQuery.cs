/*
 * Mutable namespace and query pair that an IWmiBrowser edits in place.
 */
namespace Sysavik.PelroTec.Plugins.WMI
{
    public class WmiQuery
    {
        public string Namespace;
        public string Query;
    }
}
