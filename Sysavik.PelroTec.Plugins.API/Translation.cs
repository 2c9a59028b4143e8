/*
 * String table keyed by name; Plugin reads its Description and Comment from it.
 */
using System.Collections.Generic;

namespace Sysavik.PelroTec.Plugins.API {
    public class Translation : Dictionary<string, string> {}
}
