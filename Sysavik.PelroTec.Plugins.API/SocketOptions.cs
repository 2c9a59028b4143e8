/*
 * Response-time options plus a port, loaded with a default of 139 and saved after the base
 * settings.
 */
namespace Sysavik.PelroTec.Plugins.API
{
    public class SocketOptions : ResponseTimeOptions
    {
        public SocketOptions(IOptionsLoader loader)
            : base(loader)
        {
            Port = loader.GetIntDef("Port", 139);
        }

        public override void Save(IOptionsWriter writer) {
            base.Save(writer);
            writer.SetInt("Port", Port);
        }

        public int Port { get; set; }
    }
}
