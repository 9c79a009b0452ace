/*
 * Carries one directory entry as read-only values fixed by the constructor: its name, path, schema
 * class name, UPN and an object array of fetched attributes, all stored as given without checks.
 */
using System.DirectoryServices;

namespace WelraBex.Controls.ActiveDirectoryPicker
{
    public class DirectoryObject
    {
        public string Path { get; }

        public string SchemaClassName { get; }

        public string Name { get; }

        public string Upn { get; }

        public object[] FetchedAttributes { get; }

        public DirectoryObject(string name, string path, string schemaClass, string upn, object[] fetchedAttributes)
        {
            Name = name;
            Path = path;
            SchemaClassName = schemaClass;
            Upn = upn;
            FetchedAttributes = fetchedAttributes;
        }
    }
}
