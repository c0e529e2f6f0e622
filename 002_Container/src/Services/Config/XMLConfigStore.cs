using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using Utils;

namespace Container.Services.Config
{
    /// <summary>
    /// Keeps one config object as XML (DataContractSerializer) in a single file in the user's
    /// application data folder, in a folder named after the entry assembly. Reads and saves are
    /// serialised, since the UI, the backup engine and the licence thread all save.
    /// </summary>
    public class XMLConfigStore : IConfigStore
    {
        private const string ConfigFileName = "config.xml";

        private readonly object locker = new object();

        private DataContractSerializer serializer = null;

        public XMLConfigStore(Type configType)
        {
            this.serializer = new DataContractSerializer(configType);
            this.FileName = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name,
                ConfigFileName);
        }

        /// <summary>
        /// Full name of the settings file.
        /// </summary>
        private string FileName { get; set; }

        /// <summary>
        /// Returns null when no file has been saved yet.
        /// </summary>
        public object Read()
        {
            lock (this.locker)
            {
                if (!File.Exists(this.FileName))
                {
                    Logger.Trace("XMLConfigStore.Read: no config file {0}", this.FileName);
                    return null;
                }

                using (FileStream stream = File.OpenRead(this.FileName))
                {
                    Logger.Trace("XMLConfigStore.Read: {0}", this.FileName);
                    return this.serializer.ReadObject(stream);
                }
            }
        }

        /// <summary>
        /// The object is written to memory first, so a failed serialisation leaves the file as it
        /// was.
        /// </summary>
        public void Save(object objToSave)
        {
            lock (this.locker)
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, new XmlWriterSettings() { Indent = true }))
                    {
                        this.serializer.WriteObject(xmlWriter, objToSave);
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(this.FileName));
                    File.WriteAllBytes(this.FileName, memoryStream.ToArray());
                }
            }
        }
    }
}
