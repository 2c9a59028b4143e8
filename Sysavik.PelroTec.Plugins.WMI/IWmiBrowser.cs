/*
 * Dialog contract that edits a WmiQuery in place; the editor keeps changes only on true.
 */
using System.Windows.Forms;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public interface IWmiBrowser
    {
        bool GetWmiQuery(Form ownerForm, WmiQuery wmiQuery);
    }
}
