/*
 * Represents a parsed .csproj file: its file name, assembly name, and the source files, references
 * and defines it lists. The constructor hands this instance to ProjectParser, which fills
 * AssemblyName and the source object. The enumerable properties read straight from that object.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEditor;
using UMod.Shared;

namespace UMod.BuildEngine.ScriptCompiler.Project
{
    [Serializable]
    public sealed class ProjectFile
    {
        public string FileName
        {
            get { return fileName; }
        }

        public string AssemblyName
        {
            get { return assemblyName; }
            internal set { assemblyName = value; }
        }

        public ScriptCompileSource Source
        {
            get { return projectSource; }
        }

        public IEnumerable<string> SourceFiles
        {
            get { return projectSource.SourceFiles; }
        }

        public IEnumerable<string> References
        {
            get { return projectSource.References; }
        }

        public IEnumerable<string> Defines
        {
            get { return projectSource.Defines; }
        }

        string fileName = string.Empty;
        string assemblyName = "";
        ScriptCompileSource projectSource = new ScriptCompileSource();

        public ProjectFile(string file)
        {
            // Only the file name is kept; the full path is used once for parsing and is not
            // stored.
            this.fileName = Path.GetFileName(file);
            FromFile(file);
        }

        void FromFile(string file)
        {
            var parser = new ProjectParser();
            var success = parser.ParseProject(this, file);
            // A failed parse only logs a warning. The instance is still returned with whatever the
            // parser had filled in, which may be no source files.
            if (!success)
                Log.Warning(this, "Failed to parse .csproj file");
        }
    }
}
