/*
 * Base class for settings kept in an XML file at SettingsFileName. Each value is the text of a
 * named element under one root element. The file is loaded fresh on every read and saved on every
 * write, all under one static lock shared by every subclass. Subclasses supply Initialize, which
 * the constructor runs. The loaders also call Initialize again after deleting a file that will not
 * load or lacks the root, and then load straight away, so Initialize has to create the file when
 * it is missing. These reload paths call Initialize while GetProp or SetProp already hold
 * syncRoot, which relies on the lock being re-entrant.
 */
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;
using System;
using Utils;

namespace Container.Services.Config.Obsolete
{
    public abstract class ConfigProviderBase
    {
        /// <summary>
        /// A relative path, resolved against the current directory. Changing it after construction
        /// points reads and writes at another file, for which Initialize has not run.
        /// </summary>
        public string SettingsFileName = "../user.config";
        protected string RootElementName = "configuration";

        /// <summary>
        /// Static, so a single lock serializes file access for all instances of every subclass.
        /// </summary>
        protected static object syncRoot = new object();

        /// <summary>
        /// Initialize runs before the derived constructor's body. Derived field initializers have
        /// already run at that point, but code in the derived constructor has not.
        /// </summary>
        public ConfigProviderBase()
        {
            this.Initialize();
        }
        public abstract void Initialize();

        /// <summary>
        /// Returns the element's text only when exactly one element of that name exists at any
        /// depth. Descendants also matches elements nested inside list sections. With no match or
        /// several matches it returns an empty string.
        /// </summary>
        protected string GetProp(string name)
        {
            string result = string.Empty;

            lock (syncRoot)
            {
                XDocument doc = GetXDocForGetProp();
                
                IEnumerable<XElement> elems = doc.Descendants(name);
                if (elems != null)
                {
                    if (elems.Count() == 1)
                    {
                        // Value joins the text of the element and of all its descendants.
                        result = elems.ElementAt(0).Value;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the file under syncRoot, like GetProp, so a save on another thread is not read
        /// half written.
        /// </summary>
        protected List<string> GetProps(string name)
        {
            List<string> result = new List<string>();
            XDocument doc = null;
            lock (syncRoot)
            {
                doc = GetXDocForGetProp();
            }

            // Works outside the lock on this call's own loaded copy, so later saves do not affect
            // it.
            IEnumerable<XElement> elems = doc.Descendants(name);
            if (elems != null)
            {
                if (elems.Count() == 1)
                {
                    // Descendants gives every element under the section, in document order; a
                    // section with three item children yields three strings. An empty section, or
                    // a name that matches zero or several elements, gives an empty list and a
                    // warning.
                    if (elems.ElementAt(0).Descendants().Count() > 0)
                    {
                        foreach (var elem in elems.ElementAt(0).Descendants())
                        {
                            result.Add(elem.Value);
                        }
                    }
                    else
                    {
                        Logger.Warn("ConfigProviderBase.GetProps: no descendants");
                    }
                }
                else
                {
                    Logger.Warn("ConfigProviderBase.GetProps: elems count is {0} for {1}", elems.Count(), name);
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the file directly, without the delete-and-reinitialize recovery, so a load failure
        /// is only logged.
        /// </summary>
        protected void PrintConfigToLog()
        {
            lock (syncRoot)
            {
                XDocument doc = null;
                try
                {
                    doc = XDocument.Load(SettingsFileName);
                    string docStr = doc.ToString();
                    Logger.Trace("ConfigProviderBase.PrintConfigToLog: {0}{1}", Environment.NewLine, docStr);
                }
                catch (Exception ex)
                {
                    Logger.Error("ConfigProviderBase.PrintConfigToLog: {0}", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Looks only for a direct child of the root (Element), whereas GetProp matches at any
        /// depth. The whole document is saved at once.
        /// </summary>
        protected void SetProp(string name, string value)
        {
            lock (syncRoot)
            {
                XDocument doc = GetXDoc();

                XElement element = doc.Element(RootElementName);
                if (element != null)
                {
                    XElement xe = element.Element(name);
                    if (xe != null)
                    {
                        xe.Value = value;
                    }
                    else
                    {
                        element.Add(new XElement(name, value));
                    }

                    doc.Save(SettingsFileName);
                }
                else
                {
                    Logger.Error("ConfigProviderBase.SetProp elem is null");
                }
            }            
        }

        /// <summary>
        /// Replaces the section wholesale: the old section is removed and the new one is appended
        /// at the end of the root. An empty list leaves an empty section, which GetProps then
        /// reports as having no descendants.
        /// </summary>
        protected void SetProp(string sectionName, string elementName, List<string> elementValues)
        {
            lock (syncRoot)
            {
                XDocument doc = GetXDoc();

                XElement element = doc.Element(RootElementName);
                if (element != null)
                {
                    XElement xe = element.Element(sectionName);
                    if (xe != null)
                    {
                        xe.Remove();
                    }
                    XElement newSectionElement = new XElement(sectionName);
                    foreach (var elementValue in elementValues)
                    {
                        newSectionElement.Add(new XElement(elementName, elementValue));
                    }
                    element.Add(newSectionElement);

                    doc.Save(SettingsFileName);
                }
                else
                {
                    Logger.Error("ConfigProviderBase.SetProp elem is null");
                }
            }            
        }

        /// <summary>
        /// A file that fails to load is deleted and rebuilt by Initialize, so every stored value is
        /// lost and reads return empty strings afterwards. An exception from the second Load
        /// propagates to the caller. Unlike GetXDoc, this does not check the root element.
        /// </summary>
        private XDocument GetXDocForGetProp()
        {
            XDocument result = null;
           
            try
            {
                result = XDocument.Load(SettingsFileName);
            
            }
            catch (Exception ex)
            {
                Logger.Error("ConfigProviderBase.GetXDocForGetProp: {0}", ex.ToString());
                Logger.Error("ConfigProviderBase.GetXDocForGetProp: reinit config");
                DeleteSettingsFile();

                Initialize();
                result = XDocument.Load(SettingsFileName);
            }
            
            return result;
        }

        /// <summary>
        /// File.Delete does not throw when the file is already gone; any other error is logged and
        /// the reload carries on.
        /// </summary>
        private void DeleteSettingsFile()
        {
            try
            {
                File.Delete(SettingsFileName);
            }
            catch (Exception ex)
            {
                Logger.Error("ConfigProviderBase.DeleteSettingsFile: exception: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Loader used by the two SetProp overloads. It applies the same delete-and-reinitialize
        /// recovery as GetXDocForGetProp and also checks the root element.
        /// </summary>
        private XDocument GetXDoc()
        {
            XDocument result = null;
            try
            {
                result = XDocument.Load(SettingsFileName);
            }
            catch (Exception ex)
            {
                Logger.Error("ConfigProviderBase.GetXDoc: {0}", ex.ToString());
                Logger.Error("ConfigProviderBase.GetXDoc: reinit config");
                DeleteSettingsFile();
                Initialize();
                result = XDocument.Load(SettingsFileName);
            }

            // A file with the wrong root is rebuilt and loaded again, so the caller's SetProp
            // finds the root.
            XElement element = result.Element(RootElementName);
            if (element == null)
            {
                Logger.Warn("ConfigProvider.GetXDoc elem is null, reinit config");
                DeleteSettingsFile();
                Initialize();
                result = XDocument.Load(SettingsFileName);
            }
            return result;
        }
    }
}
