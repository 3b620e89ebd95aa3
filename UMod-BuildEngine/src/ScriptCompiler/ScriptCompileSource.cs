/*
 * Gathers the source files, assembly references and preprocessor defines for one compile, as three
 * lists without duplicates. Constructors fill them from explicit lists or by scanning a folder for
 * .cs files. The Add methods silently drop editor-only entries: the UnityEditor.dll reference and
 * the UNITY_EDITOR define.
 */
using System.IO;
using System.Collections.Generic;

namespace UMod.BuildEngine.ScriptCompiler
{
	public sealed class ScriptCompileSource
	{
		public const string defaultScriptExtension = ".cs";
		static readonly string[] excludedReferences = { "UnityEditor.dll" };
		static readonly string[] excludedDefines = { "UNITY_EDITOR" };

		public IEnumerable<string> SourceFiles
		{
			get { return sourceFiles; }
		}

		public IEnumerable<string> References
		{
			get { return references; }
		}

		public IEnumerable<string> Defines
		{
			get { return defines; }
		}

		List<string> sourceFiles = new List<string>();
		List<string> references = new List<string>();
		List<string> defines = new List<string>();

		internal ScriptCompileSource()
		{
		}

		public ScriptCompileSource(IEnumerable<string> sourceFiles)
		{
			foreach (string e in sourceFiles)
				AddSourceFile(e);
		}

		public ScriptCompileSource(IEnumerable<string> sourceFiles, IEnumerable<string> references)
		{
			foreach (string e in sourceFiles)
				AddSourceFile(e);

			foreach (string reference in references)
				AddReference(reference);
		}

		public ScriptCompileSource(DirectoryInfo sourceDirectory, bool deepSearch = true)
		{
			SearchForSource(sourceDirectory, deepSearch);
		}

		public ScriptCompileSource(DirectoryInfo sourceDirectory, IEnumerable<string> references, bool deepSearch = true)
		{
			SearchForSource(sourceDirectory, deepSearch);
			foreach (string reference in references)
				AddReference(reference);
		}

		public void AddSourceFile(string file)
		{
			AddSourceFile(file, true);
		}

		public void AddSourceFile(string file, bool validate)
		{
			// With validation on, a path that does not exist is dropped without any error; the
			// one-argument overload always validates.
			if (validate)
				if (!File.Exists(file))
					return;

			// Duplicates are found by exact, case-sensitive string equality, so the same file
			// written in a different path form is added twice.
			if (!sourceFiles.Contains(file))
				sourceFiles.Add(file);
		}

		public void AddReference(string reference)
		{
			// The exclusion compares only the file name, and case-sensitively:
			// "Libs/UnityEditor.dll" is skipped, but "unityeditor.dll" is kept.
			var name = Path.GetFileName(reference);
			bool skip = false;
			foreach (string excluded in excludedReferences)
			{
				if (name == excluded)
				{
					skip = true;
					break;
				}
			}

			if (skip)
				return;
			
			if (!references.Contains(reference))
				references.Add(reference);
		}

		public void AddDefine(string define)
		{
			bool skip = false;
			foreach (string excluded in excludedDefines)
			{
				// Only an exact UNITY_EDITOR is dropped; other defines starting with UNITY_ pass
				// through.
				if (define == excluded)
				{
					skip = true;
					break;
				}
			}

			if (skip)
				return;
			

			if (!defines.Contains(define))
				defines.Add(define);
		}
			
		public void ClearSourceFiles()
		{
			sourceFiles.Clear();
		}

		public void ClearReferences()
		{
			references.Clear();
		}

		public void ClearDefines()
		{
			defines.Clear();
		}

		void SearchForSource(DirectoryInfo info, bool deepSearch)
		{
			SearchOption option = deepSearch ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			foreach (var match in info.GetFiles(string.Format("*{0}", defaultScriptExtension), option))
			{
				// Paths come from the directory listing, so the existence check is skipped. Deep
				// search is the constructors' default.
				AddSourceFile(match.FullName, false);
			}
		}
	}
}
