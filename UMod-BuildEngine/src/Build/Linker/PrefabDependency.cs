/*
 * Gathers LinkBehaviour components and writes every LinkMember reachable from them into one new
 * .asset file under the "umod-compiled" build directory. The constructor reserves a file with a
 * random name and keeps its path relative to Application.dataPath. AddDependency collects
 * behaviours without duplicates. GenerateAsset then walks each behaviour's member tree, so it
 * should run after all AddDependency calls for this instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UMod.Shared;
using UMod.Shared.Linker;
using UnityEditor;
using UnityEngine;

namespace UMod.BuildEngine.Build.Linker
{
    internal sealed class PrefabDependency
    {
        public string AssetLocation
        {
            get { return assetLocation; }
        }

        public const string directory = "umod-compiled";

        private string assetLocation = "";
        private readonly List<LinkBehaviour> links = new List<LinkBehaviour>();

        public PrefabDependency(BuildContext context)
        {
            AssetDirectory buildAssetDir = context.AssetLocation.CreateAssetDirectory(directory);

            // The "N" format gives 32 hex digits with no hyphens, so each instance gets its own
            // file name.
            string fileName = System.Guid.NewGuid().ToString("N");
            string fileRealName = string.Format("{0}{1}", fileName, ".asset");

            FileInfo assetFile = buildAssetDir.CreateAssetFile(fileRealName);
            // For dataPath "C:/P/Assets" and file "C:/P/Assets/umod-compiled/ab.asset", the result
            // is "Assets/umod-compiled/ab.asset", the project-relative form AssetDatabase calls
            // take.
            assetLocation = MakeRelative(assetFile.FullName, Application.dataPath);
        }

        public void AddDependency(LinkBehaviour behaviour)
        {
            if (behaviour == null)
            {
                Log.Warning(this, "Failed to add link behaviour reference: object is null");
                return;
            }

            // A linear Contains check; adding the same behaviour twice keeps one entry.
            if (!links.Contains(behaviour))
                links.Add(behaviour);
        }

        public void GenerateAsset()
        {
            int write = 0;
            foreach (var link in links)
            {
                var found = FindMembers(link);
                foreach (var child in found)
                {
                    // The first member found creates the asset file, and every later one is added
                    // as a sub-object of it. With no members at all, no asset is created, though
                    // SaveAssets still runs.
                    if (write == 0)
                    {
                        AssetDatabase.CreateAsset(child, assetLocation);
                    }
                    else
                    {
                        AssetDatabase.AddObjectToAsset(child, assetLocation);
                    }

                    write++;
                }

                // Marks the behaviour dirty so its changes are written when assets are saved.
                EditorUtility.SetDirty(link);
            }

            AssetDatabase.SaveAssets();
        }

        private IEnumerable<LinkMember> FindMembers(LinkBehaviour link)
        {
            foreach (LinkMember member in link.Members)
            {
                foreach (LinkMember found in DeepFindMembers(member))
                    yield return found;
            }
        }

        private IEnumerable<LinkMember> DeepFindMembers(LinkMember member)
        {
            // Yields the parent before its children, a depth-first pre-order walk; null children
            // are skipped with a warning.
            yield return member;
            foreach (LinkMember child in member.Members)
            {
                if (child == null)
                {
                    Log.Warning(this, "Unexpected null LinkMember when generating prefab dependency. Link parent: " + member.ToString());
                    continue;
                }

                foreach (LinkMember found in DeepFindMembers(child))
                    yield return found;
            }
        }

        private string MakeRelative(string path, string relativeTo)
        {
            var fullPath = new System.Uri(path);
            var rootPath = new System.Uri(relativeTo);
            // Unescaping turns encoded characters such as %20 back into spaces in the path.
            return System.Uri.UnescapeDataString(rootPath.MakeRelativeUri(fullPath).ToString());
        }
    }
}
