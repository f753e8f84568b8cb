using System;
using System.IO;
using System.Threading;
using InventoryPlus;
using ModelBase.Bases;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InventoryPlus.Tests
{
    /// <summary>
    /// A company made the way the program makes one: the shipped template copied to a new file,
    /// which DBHelper then opens. The administrator is signed in unless a test says otherwise.
    /// </summary>
    public static class TestCompany
    {
        public static string Template
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "InventoryPlus.ini"); }
        }

        public static string Create(bool signIn = true)
        {
            string file = Path.Combine(Path.GetTempPath(), "ip-" + Guid.NewGuid().ToString("N") + ".ims");
            File.Copy(Template, file);
            DBHelper.Instance.SqliteDBPath = file;
            var principal = new CustomPrincipal();
            if (signIn)
                principal.Identity = new CustomIdentity(1, "admin", "", DateTime.Now, new[] { "Administrator" });
            Thread.CurrentPrincipal = principal;
            return file;
        }
    }
}
