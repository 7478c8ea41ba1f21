/*
 * Points the XML reading library at a chosen standard XML file and tests it. SetXmlPath must run
 * first: it sets the path and its folder, which DataDirectory and the checks need.
 * HasValidDefinition reads the schema and stores it on the shared manager.
 */
using DBChecker.Interfaces;
using IxveNor.StandardXmlReader;
using System;
using System.IO;

namespace DBChecker.Models
{
    public class StandardXmlLocator : XmlLocator, IStandardXmlLocator
    {
        private string StandardXmlPath { get; set; }

        private DirectoryInfo StandardXmlDirectory { get; set; }

        private IStandardXmlManager StandardXmlManager { get; set; }

        public override DirectoryInfo DataDirectory
        {
            // The parent of the file's folder: for C:\A\Update\Standard.xml this is C:\A.
            get { return StandardXmlDirectory.Parent; }
        }

        public StandardXmlLocator(IStandardXmlManager standardXmlManager)
        {
            StandardXmlManager = standardXmlManager;
        }

        public void SetXmlPath(string xmlPath)
        {
            StandardXmlPath = xmlPath;
            StandardXmlDirectory = new DirectoryInfo(Path.GetDirectoryName(xmlPath));
        }

        public bool HasValidPath()
        {
            // Checks only that a path was set, not that the file exists.
            return !String.IsNullOrEmpty(StandardXmlPath);
        }

        public bool HasValidDefinition()
        {
            if (!File.Exists(GetStandardXmlFullFileName()))
                return false;

            try
            {
                var repo = new XmlRepository(this);
                // Stores the schema on the manager as a side effect; if reading throws, the
                // earlier DbSchema stays and false is returned.
                StandardXmlManager.DbSchema = repo.ReadDbSchema(true);
                return StandardXmlManager.DbSchema != null;
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
