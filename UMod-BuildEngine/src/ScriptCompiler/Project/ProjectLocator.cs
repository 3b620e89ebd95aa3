/*
 * Finds a C# project file in a folder and wraps it as a ProjectFile. FindRuntimeProjectFile lists
 * top-level .csproj files without "editor" in their names, drops "firstpass" ones, and prefers the
 * one named after the product. FindProject instead chains lazy filters that keep names containing
 * any keyword and none of the exclusions. SelectProject then takes the first survivor and warns
 * when several match.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;

using UnityEditor;

using UMod.Shared;

namespace UMod.BuildEngine.ScriptCompiler.Project
{
    public static class ProjectLocator
    {
        const string firstpassName = "firstpass";
        const string hintName = "csharp";

        //At runtime, UMod looks for the dynamically generated Game project file. We generate it at build time, so we're just looking for it.
        public static ProjectFile FindRuntimeProjectFile(string directory)
        {
            // An empty or missing folder gives no files and so a null result, not an exception.
            var files = FindRuntimeProjectFiles(directory);

            // Holds the files whose names do not contain "firstpass" (case-insensitive).
            var candidates = new List<string>();
            foreach (var file in files)
            {
                var filename = Path.GetFileName(file);
                if (filename.IndexOf(firstpassName, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    continue;
                }
                candidates.Add(file);
            }

            if (candidates.Count == 0)
                return null;

            // Used when no name matches the product: the first candidate, in the order GetFiles
            // listed them.
            var selected = candidates[0];

            foreach (var file in candidates)
            {
                var filename = Path.GetFileName(file);
                // Case-sensitive match of PlayerSettings.productName anywhere in the file name.
                // For product Game, "Game.csproj" wins over "Assembly-CSharp.csproj", while
                // "game.csproj" would not match.
                if (filename.IndexOf(PlayerSettings.productName) >= 0)
                {
                    selected = file;
                    break;
                }
            }

            return new ProjectFile(selected);
        }

        public static ProjectFile FindRuntimeFirstpassProjectFile(string directory)
        {
            return null;
        }

        static readonly string[] exclude = {"editor"};
        public static string[] FindRuntimeProjectFiles(string directory)
        {
            var matches = new List<string>();
            var info = new DirectoryInfo(directory);
            // A missing folder returns an empty array rather than throwing.
            if (!info.Exists)
                return new string[0];

            foreach (var file in info.GetFiles(string.Format("*{0}", CompilerFiles.projectFile), SearchOption.TopDirectoryOnly))
            {
                bool skip = false;
                foreach (var e in exclude)
                {
                    // Case-insensitive, so "Assembly-CSharp-Editor.csproj" and "EDITOR.csproj" are
                    // both skipped.
                    if (file.Name.IndexOf(e, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        skip = true;
                        break;
                    }
                }

                if (skip)
                {
                    continue;
                }

                matches.Add(file.FullName);
            }

            return matches.ToArray();
        }

        public static ProjectFile FindProject(string directory, string[] keyWords, string[] exclusions)
        {
            // Checked up front because Directory.GetFiles throws for a missing folder.
            if (!Directory.Exists(directory))
                return null;

            var potentialProjects = FindProjects(directory, keyWords);
            potentialProjects = FindNonExclusions(potentialProjects, exclusions);

            var selected = SelectProject(potentialProjects);
            // SelectProject signals no match with an empty string, which becomes null here.
            if (selected == "")
                return null;

            return new ProjectFile(selected);
        }

        static IEnumerable<string> FindProjects(string directory, string[] keyWords)
        {
            foreach (var file in Directory.GetFiles(directory, string.Format("*{0}", CompilerFiles.projectFile), SearchOption.TopDirectoryOnly))
            {
                // Keywords are matched case-sensitively against the name without its extension. An
                // empty keyword list yields nothing, so FindProject returns null.
                var filename = Path.GetFileNameWithoutExtension(file);
                foreach (var keyWord in keyWords)
                {
                    // A file that matches several keywords is yielded once, at its first match.
                    if (filename.Contains(keyWord))
                    {
                        yield return file;
                        break;
                    }
                }
            }
        }

        static IEnumerable<string> FindNonExclusions(IEnumerable<string> files, string[] exclusions)
        {
            foreach (var file in files)
            {
                var name = Path.GetFileNameWithoutExtension(file);
                bool skip = false;
                foreach (var e in exclusions)
                {
                    // Exclusions are also case-sensitive substrings; an empty exclusion list lets
                    // every file through.
                    if (name.Contains(e))
                    {
                        skip = true;
                        break;
                    }
                }

                if (skip)
                    continue;

                yield return file;
            }
        }

        static string SelectProject(IEnumerable<string> potentialProjects)
        {
            // The sequences are lazy, so Count and each ElementAt below enumerate them again and
            // rescan the folder each time.
            int count = potentialProjects.Count();
            if (count == 0)
			{
				return "";
            }
            else if (count == 1)
			{
				return potentialProjects.ElementAt(0);
			}
            else
			{
                Log.Warning(typeof(ProjectLocator), string.Format
                ("found {0} potential matches when locating project file, selecting project {1}. Try narrowing the search with keywords and exclusions for a better match",
						                                     count, potentialProjects.ElementAt(0)));
                // With several matches the pick is the first in GetFiles order. For example,
                // keyword "CSharp" matches both "Assembly-CSharp" and "Assembly-CSharp-firstpass",
                // and whichever is listed first is picked.
                return potentialProjects.ElementAt(0);
            }
        }
    }
}
