/*
 * Units a numeric value may be expressed in, from counts and data sizes through rates, frequency,
 * temperature, length, electrical quantities and time.
 */
namespace Sysavik.PelroTec.Plugins.API
{
    public enum MeasurementUnit
    {
        None, Pieces, Bits, KBits, MBits, GBits, Bytes, KBytes, MBytes, GBytes,
        BitsPerSec, KBitsPerSec, MBitsPerSec, GBitsPerSec, BytesPerSec, KBytesPerSec, MBytesPerSec, GBytesPerSec,
        Hz, KHz, MHz, GHz, Celsius, TenthsCelsius, Fahrenheit, TenthsFahrenheit,
        Nm, Mkm, Mm, Sm, Dm, M, Km, mA, A, mV, V, W, KW, MW, GW,
        NSec, MkSec, MSec, TenMSec, Sec, Min, Hours, Days, Months, Years,
        DeciBit
    }
}
