/*
 * Reads named, typed option values, and each getter except GetPassword falls back to the supplied
 * default.
 */
namespace Sysavik.PelroTec.Plugins.API {
    public interface IOptionsLoader {
        int GetIntDef(string name, int def);
        long GetLongDef(string name, long def);
        double GetDoubleDef(string name, double def);
        bool GetBoolDef(string name, bool def);
        string GetStringDef(string name, string def);
        string GetPassword(string name);
    }
}
