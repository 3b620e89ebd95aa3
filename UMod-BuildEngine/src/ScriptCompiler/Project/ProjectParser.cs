using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace UMod.BuildEngine.ScriptCompiler.Project
{
    /// <summary>
    /// Reads an old-style MSBuild project, as Unity generates it, into a ProjectFile.
    /// </summary>
    internal sealed class ProjectParser
    {
        /// <summary>
        /// False when the file is missing, is not XML, or its root is not a Project element.
        /// </summary>
        public bool ParseProject(ProjectFile project, string file)
        {
            if (!File.Exists(file))
                return false;

            XDocument document;
            try
            {
                document = XDocument.Load(file);
            }
            catch (XmlException)
            {
                return false;
            }

            XElement root = document.Root;
            if (root == null || root.Name.LocalName != "Project")
                return false;

            // Unity writes the 2003 MSBuild namespace; the root's is used whatever it is.
            XNamespace ns = root.Name.Namespace;
            string folder = Path.GetDirectoryName(Path.GetFullPath(file));

            foreach (XElement compile in root.Descendants(ns + "Compile"))
            {
                string include = (string)compile.Attribute("Include");
                if (!string.IsNullOrEmpty(include))
                    project.Source.AddSourceFile(ResolvePath(folder, include));
            }

            foreach (XElement reference in root.Descendants(ns + "Reference"))
            {
                string hintPath = (string)reference.Element(ns + "HintPath");
                if (!string.IsNullOrEmpty(hintPath))
                {
                    project.Source.AddReference(ResolvePath(folder, hintPath.Trim()));
                    continue;
                }

                // Without a hint path the Include holds an assembly name, possibly strong
                // ("System.Xml, Version=..."); only the simple name is kept.
                string include = (string)reference.Attribute("Include");
                if (string.IsNullOrEmpty(include))
                    continue;

                string name = include.Split(',')[0].Trim();
                if (name.Length > 0)
                    project.Source.AddReference(name);
            }

            // Every DefineConstants is read, whatever configuration its group is for.
            foreach (XElement defines in root.Descendants(ns + "DefineConstants"))
            {
                foreach (string define in defines.Value.Split(';'))
                {
                    string trimmed = define.Trim();
                    if (trimmed.Length > 0)
                        project.Source.AddDefine(trimmed);
                }
            }

            string assemblyName = ((string)root.Descendants(ns + "AssemblyName").FirstOrDefault() ?? "").Trim();
            if (assemblyName.Length > 0)
                project.AssemblyName = assemblyName;

            return true;
        }

        /// <summary>
        /// Project paths use '\' and are relative to the project folder; rooted paths stay as
        /// they are.
        /// </summary>
        static string ResolvePath(string folder, string path)
        {
            return Path.Combine(folder, path.Replace('\\', '/'));
        }
    }
}
