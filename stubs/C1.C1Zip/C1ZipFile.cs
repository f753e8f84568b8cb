// Stand-in for ComponentOne's C1ZipFile (C1.C1Zip), written from InventoryPlus's callers (Utility.Backup): Create
// writes a new, empty zip file and opens it, Open opens an existing one, Entries.Add adds a file (encrypted with
// Password when one is set) and Close writes the zip file. DotNetZip (Ionic.Zip) reads and writes the zip.
using Ionic.Zip;

namespace C1.C1Zip
{
    public class C1ZipFile
    {
        private ZipFile _zip;

        public C1ZipFile()
        {
            Entries = new C1ZipEntryCollection(this);
        }

        public C1ZipEntryCollection Entries { get; private set; }

        /// <summary>The password of the entries added from now on.</summary>
        public string Password { get; set; }

        public void Create(string fileName)
        {
            Close();
            using (var empty = new ZipFile())
            {
                empty.Save(fileName);
            }
            Open(fileName);
        }

        public void Open(string fileName)
        {
            Close();
            _zip = ZipFile.Read(fileName);
        }

        public void Close()
        {
            if (_zip == null)
                return;
            _zip.Save();
            _zip.Dispose();
            _zip = null;
        }

        internal void Add(string fileName)
        {
            var entry = _zip.AddFile(fileName, "");
            if (!string.IsNullOrEmpty(Password))
                entry.Password = Password;
        }
    }

    public class C1ZipEntryCollection
    {
        private readonly C1ZipFile _owner;

        internal C1ZipEntryCollection(C1ZipFile owner)
        {
            _owner = owner;
        }

        public void Add(string fileName)
        {
            _owner.Add(fileName);
        }
    }
}
