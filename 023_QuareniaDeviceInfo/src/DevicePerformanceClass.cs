/*
 * Device performance tiers ordered Low to Ultra, with underlying values 0 to 3.
 */
namespace Quarenia.DeviceInfo;

public enum DevicePerformanceClass
{
    Low,

    Medium,

    High,

    Ultra
}
