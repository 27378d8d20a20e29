using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace _CALBEZA_Software
{
    /// <summary>
    /// One field of a descriptor file. The readers below take every element that holds only text
    /// as a field: its name is the element name and its value the trimmed text.
    /// </summary>
    public class _CALBEZA_Metadata
    {
        public string Name;
        public string Value;

        /// <summary>
        /// The root element of the XML file, or null when the file cannot be read or its root has
        /// another name.
        /// </summary>
        internal static XmlElement Root(string pathname, string rootName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(pathname);
                return ((doc.DocumentElement.Name == rootName) ? doc.DocumentElement : null);
            }
            catch (Exception)
            {
                return (null);
            }
        }

        internal static List<_CALBEZA_Metadata> Fields(XmlElement root)
        {
            List<_CALBEZA_Metadata> list = new List<_CALBEZA_Metadata>();
            if (root != null)
            {
                foreach (XmlElement e in root.SelectNodes("//*[not(*)]"))
                {
                    list.Add(new _CALBEZA_Metadata { Name = e.Name, Value = e.InnerText.Trim() });
                }
            }
            return (list);
        }

        internal static string Field(List<_CALBEZA_Metadata> list, string name)
        {
            _CALBEZA_Metadata m = list.FirstOrDefault(f => f.Name == name);
            return ((m == null) ? "" : m.Value);
        }
    }

    /// <summary>
    /// A descriptor whose author is one of its fields; the two formats below differ in their root
    /// element and the author's field.
    /// </summary>
    public abstract class _CALBEZA_AuthorFieldXmlFile
    {
        public string AuthorId;
        public List<_CALBEZA_Metadata> MetaDataList;

        protected _CALBEZA_AuthorFieldXmlFile(string pathname, string rootName, string authorField)
        {
            MetaDataList = _CALBEZA_Metadata.Fields(_CALBEZA_Metadata.Root(pathname, rootName));
            AuthorId = _CALBEZA_Metadata.Field(MetaDataList, authorField);
        }
    }

    /// <summary>
    /// A Philips descriptor: root element PhilipsDescriptor, author in the AuthorId field.
    /// </summary>
    public class _CALBEZA_PhilipsXmlFile : _CALBEZA_AuthorFieldXmlFile
    {
        private const string RootName = "PhilipsDescriptor";

        public static bool IsDescriptor(string pathname)
        {
            return (_CALBEZA_Metadata.Root(pathname, RootName) != null);
        }

        public _CALBEZA_PhilipsXmlFile(string pathname) : base(pathname, RootName, "AuthorId")
        {
        }
    }

    /// <summary>
    /// A Dataworxs descriptor: root element DwxDescriptor, author in the Author field.
    /// </summary>
    public class _CALBEZA_DWxXmlFile : _CALBEZA_AuthorFieldXmlFile
    {
        private const string RootName = "DwxDescriptor";

        public static bool IsDescriptor(string pathname)
        {
            return (_CALBEZA_Metadata.Root(pathname, RootName) != null);
        }

        public _CALBEZA_DWxXmlFile(string pathname) : base(pathname, RootName, "Author")
        {
        }
    }

    /// <summary>
    /// A CALBEZA descriptor: root element CALBEZADescriptor, author in an Author element with an
    /// Id attribute.
    /// </summary>
    public class _CALBEZA_Descriptor
    {
        public class AuthorInfo
        {
            public string Id = "";
        }

        private const string RootName = "CALBEZADescriptor";
        public AuthorInfo Author = new AuthorInfo();
        public List<_CALBEZA_Metadata> MetaDataList;

        public static bool IsDescriptor(string pathname)
        {
            return (_CALBEZA_Metadata.Root(pathname, RootName) != null);
        }

        public _CALBEZA_Descriptor(string pathname)
        {
            XmlElement root = _CALBEZA_Metadata.Root(pathname, RootName);
            MetaDataList = _CALBEZA_Metadata.Fields(root);
            XmlElement author = (root == null) ? null : root["Author"];
            if (author != null)
            {
                Author.Id = author.GetAttribute("Id");
            }
        }
    }
}
