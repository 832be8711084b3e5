using System;
using System.Management;
using Microsoft.FSharp.Collections;

namespace Throttling
{
    /// <summary>
    /// The startup values of the Licensing module: the WMI query for the processor, and the machine
    /// id read from it once, which goes into every device id sent to the licence server.
    /// </summary>
    internal static class LicensingStartup
    {
        internal static readonly ManagementObjectSearcher ManagementSearcher = new ManagementObjectSearcher($@"SELECT ProcessorID FROM Win32_Processor");

        internal static readonly string MachineId = ReadMachineId();

        /// <summary>
        /// The ProcessorIDs of all processors, joined. Where WMI is not implemented (Mono), the id
        /// is Licensing.defaultProcessorId.
        /// </summary>
        private static string ReadMachineId()
        {
            try
            {
                return string.Concat(SeqModule.Map(new Licensing.ProcessorIdReader(), SeqModule.Cast<ManagementObject>(ManagementSearcher.Get())));
            }
            catch (NotImplementedException)
            {
                return Licensing.defaultProcessorId(null);
            }
        }
    }
}
