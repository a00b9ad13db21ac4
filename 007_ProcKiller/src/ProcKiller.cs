/*
 * Kills every running process whose name matches a command-line argument, exiting 0 when done or
 * given no arguments, and 1 once any lookup or kill throws.
 */
using System;
using System.Diagnostics;


namespace ProcKiller
{
    class ProcKiller
    {

        static readonly int S_OK = 0;
        static readonly int S_FALSE = 1;

        static int Main(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                // if no args, do nothing and succeed
                return S_OK;
            }

            Process[] runningProcs;
            try
            {
                foreach (String procName in args)
                {
                    // A name with no running match gives an empty array and is skipped.
                    runningProcs = Process.GetProcessesByName(procName);

                    if (runningProcs != null && runningProcs.Length > 0)
                    {
                        foreach (Process proc in runningProcs)
                        {
                            proc.Kill();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The first failure ends all work, so later names are never tried, while processes
                // already killed stay killed.
                return S_FALSE;
            }

            // success
            return S_OK;
        }
    }
}
