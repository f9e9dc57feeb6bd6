/*
 * Immutable CPU description; every field is fixed once, in the constructor.
 */
namespace Quarenia.DeviceInfo;

public class CpuDeviceInfo
{
    public readonly uint CoresNumber;
    public readonly ulong MaxFrequencyHz;
    public readonly ulong MaxFrequencyMHz;
    public readonly string Name;
    
    public CpuDeviceInfo(uint coresNumber, ulong maxFrequencyHz, string name)
    {
        CoresNumber = coresNumber;
        MaxFrequencyHz = maxFrequencyHz;
        // Integer division truncates, so 2,499,999,999 Hz gives 2499 MHz and anything below
        // 1,000,000 Hz gives 0.
        MaxFrequencyMHz = maxFrequencyHz / 1000000;
        Name = name;
    }
}
