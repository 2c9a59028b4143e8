/*
 * Stores named, typed option values, mirroring IOptionsLoader, with a separate setter for
 * passwords.
 */
namespace Sysavik.PelroTec.Plugins.API {
    public interface IOptionsWriter {
        void SetInt(string name, int value);
        void SetLong(string name, long value);
        void SetDouble(string name, double value);
        void SetBool(string name, bool value);
        void SetString(string name, string value);
        void SetPassword(string name, string value);
    }
}
