using UnityEngine;

/// <summary>
/// Sorts this device into a performance class from its processor count and memory size.
/// </summary>
public static class DeviceInfo
{
    /// <summary>
    /// Performance classes, slowest first.
    /// </summary>
    public enum ProcessorPerformanceClass
    {
        Low,
        Medium,
        High,
        Ultra
    }

    // Lowest processor count and memory size (MB) of each class above Low
    private const int MEDIUM_PROCESSORS = 4;
    private const int MEDIUM_MEMORY_MB = 2048;
    private const int HIGH_PROCESSORS = 6;
    private const int HIGH_MEMORY_MB = 3072;
    private const int ULTRA_PROCESSORS = 8;
    private const int ULTRA_MEMORY_MB = 6144;

    /// <summary>
    /// Returns the highest class whose processor count and memory size this device both reach.
    /// </summary>
    public static ProcessorPerformanceClass GetProcessorPerformanceClass()
    {
        int processors = SystemInfo.processorCount;
        int memory = SystemInfo.systemMemorySize;

        if (processors >= ULTRA_PROCESSORS && memory >= ULTRA_MEMORY_MB)
        {
            return ProcessorPerformanceClass.Ultra;
        }
        if (processors >= HIGH_PROCESSORS && memory >= HIGH_MEMORY_MB)
        {
            return ProcessorPerformanceClass.High;
        }
        if (processors >= MEDIUM_PROCESSORS && memory >= MEDIUM_MEMORY_MB)
        {
            return ProcessorPerformanceClass.Medium;
        }
        return ProcessorPerformanceClass.Low;
    }
}
