/*
 * Abstract base for a plugin: subclasses supply a name, load options, list editors and create
 * scanners for an address. Description and Comment come from an assignable Translation, falling
 * back to the name or to an empty string.
 */
using System;
using System.Collections.Generic;

namespace Sysavik.PelroTec.Plugins.API {
    public abstract class Plugin {
        /// <summary>
        /// Volatile so a Translation assigned on one thread is seen on others; it must be set
        /// before Description or Comment is read, as both dereference it directly.
        /// </summary>
        private volatile Translation translation;

        public abstract string Name { get; }

        public Translation Translation { get { return translation; } set { translation = value; } }

        public string Description {
            get {
                string result;
                if (translation.TryGetValue("Description", out result)) return result;
                return Name;
            }
        }

        public string Comment {
            get {
                string result;
                if (translation.TryGetValue("Comment", out result)) return result;
                return "";
            }
        }

        public override String ToString() {
            return Name;
        }

        public abstract ScannerOptions LoadOptions(IOptionsLoader loader);

        public abstract IEnumerable<IPluginEditor> GetEditors();

        public abstract Scanner CreateScanner(String address, Account account,
                                              ScannerOptions options,
                                              ScanCompletedCallback callback, 
                                              Object userObject);

        public virtual string GetSucceedKey(ScannerOptions options) {
            return "Succeed"; 
        }

        public virtual bool IsLoginRequired {
            get { return false; }
        }
    }
}
