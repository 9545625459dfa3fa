/*
 * Picks a bundled 32-bit or 64-bit setup program from the processor identifier, runs it, and waits
 * for it to exit, printing any exception to the console.
 */
using System;
using System.Diagnostics;

namespace ADONETInstaller
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                Process p = null;
                // When this variable is unset, arch is null, so Contains throws and the catch
                // below reports it.
                var arch = System.Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");

                if (arch.Contains("x86")) //for x86 system
                {
                    p = new Process();
                    p.StartInfo.FileName = @"support\setup32.exe";
                }
                else
                {
                    p = new Process();
                    p.StartInfo.FileName = @"support\setup64.exe";

                }


                p.Start();
                p.WaitForExit();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception Occurred :{0},{1}", e.Message, e.StackTrace.ToString());
            }

        }
    }
}
