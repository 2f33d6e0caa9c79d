/*
 * Holds the phone's watch connection flags as plain fields and prints each one with its name on
 * its own line for logging.
 */
using System;
namespace galsarex.WatchSync {

    public class WatchConnectionInfo {

        public bool SupportedByPhone;
        public bool ReliableValues;
        public bool Paired;
        public bool WatchAppInstalled;
        public bool Connected;

        public void PrintInfo() {
            Console.WriteLine("SupportedByPhone = " + SupportedByPhone);
            Console.WriteLine("ReliableValues = " + ReliableValues);
            Console.WriteLine("Paired = " + Paired);
            Console.WriteLine("WatchAppInstalled = " + WatchAppInstalled);
            Console.WriteLine("Connected = " + Connected);
        }
    }
}
