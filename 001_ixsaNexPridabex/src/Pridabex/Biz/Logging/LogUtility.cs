/*
 * Gathers diagnostic text for logging an exception. It combines machine details from the
 * environment, the primary screen size, and a network MAC address and processor ID read through
 * WMI, followed by the exception's message, source, stack trace and target site. The two WMI
 * helpers are also public on their own.
 */
using System;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows.Forms;

namespace Pridabex.Biz.Logging
{
    public class LogUtility
    {
        public static string BuildExceptionMessage(System.Exception ex)
        {
            Exception inner = ex;
            // Only one level is unwrapped. When an exception's inner exception has its own inner,
            // the middle one is reported, and the outer one's message is not included.
            if (ex.InnerException != null)
                inner = ex.InnerException;

            var sb = new StringBuilder();
            sb.AppendLine(Environment.NewLine + "---------------------------------------------------------------------------");
            sb.AppendLine("Sistema Operativo: " + Environment.OSVersion.ToString());
            // WorkingSet is the physical memory of the process, in bytes.
            sb.AppendLine("Memoria física usada: " + Environment.WorkingSet.ToString());
            sb.AppendLine("Nombre Equipo: " + Environment.MachineName);
            sb.AppendLine("Procesador: " + Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER"));
            var alto = Screen.PrimaryScreen.Bounds.Height;
            var ancho = Screen.PrimaryScreen.Bounds.Width;
            sb.AppendLine("Resolución: " + ancho.ToString() + "x" + alto.ToString());
            sb.AppendLine("MAC Adress: " + GetMacAddress());
            sb.AppendLine("CPU ID: " + GetCpuId());
            sb.AppendLine("Message: " + inner.Message);
            sb.AppendLine("Source: " + inner.Source);
            sb.AppendLine("Stack Trace: " + inner.StackTrace);
            // A null TargetSite appends as empty text after the label.
            sb.AppendLine("TargetSite: " + inner.TargetSite?.ToString());
            return sb.ToString();
        }

        public static string GetMacAddress()
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            string networkmac = string.Empty;

            foreach (ManagementObject mo in moc)
            {
                if (networkmac == string.Empty)
                {
                    // Takes the MAC of the first IP-enabled adapter only and removes its colons,
                    // so "00:1A:2B:3C:4D:5E" becomes "001A2B3C4D5E". With no such adapter the
                    // result is empty.
                    if ((bool)mo["IPEnabled"] == true)
                        networkmac = mo["MacAddress"].ToString();
                }
                mo.Dispose();
            }
            moc.Dispose();
            mc.Dispose();
            networkmac = networkmac.Replace(":", "");
            return networkmac;
        }

        public static string GetCpuId()
        {
            string cpuInfo = string.Empty;
            ManagementClass mc = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mc.GetInstances();
            // The condition is checked before each processor, so reading stops after the first
            // non-empty ProcessorId.
            foreach (ManagementObject mo in moc.Cast<ManagementObject>().Where(processor => cpuInfo == string.Empty))
            {
                cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
            }
            moc.Dispose();
            mc.Dispose();
            return cpuInfo;
        }
    }

}
