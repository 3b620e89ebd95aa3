using System;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UMod.Shared;
using UMod.Shared.Assemblies;
using UMod.Shared.Editor;

namespace UMod.BuildEngine.Build.Sequence
{
    /// <summary>
    /// The cleanup build sequence
    /// </summary>
    sealed class CleanupBuildStep : BuildStep
    {
        public override Action[] Tasks
        {
            get
            {
                // The order matters: files are restored from backup before the backup folder is
                // deleted.
                return new Action[] {

                    RestoreProjectFile,
                    CleanTempLocations,
                    RestoreUserScene

                };
            }
        }

        public void RestoreProjectFile()
        {
            bool anyErrorsWhileRestoring = false;

            Context.Progress.SetCurrentTask("Restoring modified assets");

            // Check if we actually modifed any files, if none we can just skip this step
            if (!BuildPrefs.GetValue<bool>("runcleanup"))
            {
                Context.Report.Message("Skipping project restore - no files were modified during the build");
                return;
            }

            Context.Report.Message("Cleaning mod folder or modified files");

            // Check for modified files and restore them from the backup location
            foreach (BuildAsset asset in Context.BuildAssets.AllAssetsIncludingExcluded)
            {
                if(asset.IsModified)
                {
                    Context.Report.Message("Restoring modified asset: {0}", asset.RelativePath);

                    Uri modFolderUri = new Uri(Context.ModFolder);
                    Uri assetUri = new Uri(asset.FullPath);
                    // The path relative to the mod folder starts with the mod folder's own name,
                    // which is removed below.
                    Uri rel = modFolderUri.MakeRelativeUri(assetUri);

                    string relString = Uri.UnescapeDataString(rel.ToString());
                    // For example "ModFolder/Textures/a.png" becomes "Textures/a.png", matching
                    // where the backup keeps its copy.
                    int projectDirStart = relString.IndexOf("/");

                    if(projectDirStart != -1)
                    {
                        // Skip the start char
                        projectDirStart += 1;
                        // A path ending right after the slash is left whole rather than cut to an
                        // empty string.
                        if (projectDirStart < relString.Length)
                        {
                            // Remove the project dir name
                            relString = relString.Substring(projectDirStart);
                        }
                    }

                    // Backup path is the relative mod path
                    string backupPath = Path.Combine(Context.BackupLocation.Location.FullName, relString);
                    FileInfo info = new FileInfo(backupPath);

                    // A failed copy is logged and restoring continues, so one missing backup does
                    // not stop the others.
                    Directory.CreateDirectory(Path.GetDirectoryName(asset.FullPath));
                    if (! FileSystemUtil.SafeCopyFile(info, asset.FullPath, overwrite: true))
                    {
                        anyErrorsWhileRestoring = true;
                        Context.Report.Warning("Failed to restore asset from backup location: {0}", backupPath);
                        Log.Warning(this, "Failed to restore asset from backup location: ", backupPath);
                    }
                }
                else if(asset.IsCreated)
                {
                    // Asset is just in the way, remove it. It wasn't there originally
                    FileSystemUtil.SafeDeleteFile(new FileInfo(asset.FullPath), deleteReadOnlyFile: true);
                }
            }

            if (anyErrorsWhileRestoring)
            {
                Log.Warning(this, "Some assets could not be restored to their previous state during cleanup. " +
                    "Your project may be in an unusable state. You may need to manually restore the assets from: ",
                    Context.BackupLocation.Location);
            }

            Context.Report.Message("Restoring project to original unmodified state");

            // Force any modified assets to be re-imported to their original state from the source
            AssetDatabase.Refresh();
        }

        public void CleanTempLocations()
        {
            Context.Progress.SetCurrentTask("Cleaning asset locations");
            // Asset folders are cleaned before the backup folder is deleted, but after restore.
            Context.AssetLocation.Clean();

            Context.Progress.SetCurrentTask("Cleaning temp locations");

            Context.Report.Message("Cleaning backup location");
            Context.BackupLocation.Cleanup();

            Context.Report.Message("Cleaning working location");
            Context.WorkingLocation.Cleanup();
        }

        public void RestoreUserScene()
        {
            Context.Progress.SetCurrentTask("Restoring last open scene");

            // Open the users last scene
            string lastScene = BuildPrefs.GetString("openscene");
            // With no stored scene the active scene is reopened; an unsaved active scene has an
            // empty path, so a new default scene is created.
            if(string.IsNullOrEmpty(lastScene))
            {
                // Find the last scene if it was saved
                string path = SceneManager.GetActiveScene().path;
                if(!string.IsNullOrEmpty(path))
                {
                    EditorSceneManager.OpenScene(path);
                }
                else
                {
                    // If there was no user scenes, open a new one
                    EditorSceneManager.NewScene(NewSceneSetup.DefaultGameObjects, NewSceneMode.Single);
                }
            }
            else
            {
                // Take us back to the previous scene
                EditorSceneManager.OpenScene(lastScene, OpenSceneMode.Single);
            }

            if(string.IsNullOrEmpty(lastScene))
                lastScene = "none";

            Context.Report.Message(string.Format("Restore last open scene ({0})", lastScene));
        }
    }
}
