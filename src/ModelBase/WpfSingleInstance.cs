/*
 * Keeps the program to one running instance per user: a second start tells the user and ends.
 */
using System;
using System.Threading;
using System.Windows;

namespace ModelBase.Helpers
{
    public static class WpfSingleInstance
    {
        private static Mutex _mutex;

        public static void Make()
        {
            bool createdNew;
            _mutex = new Mutex(true, "InventoryPlus-" + Environment.UserName, out createdNew);
            if (!createdNew)
            {
                MessageBox.Show("InventoryPlus is already running.", "InventoryPlus");
                Environment.Exit(0);
            }
        }
    }
}
