using System.IO;
using UnityEngine;
using UMod.Shared.Editor;

namespace UMod.BuildEngine.Build
{
    /// <summary>
    /// Maintains and controls the creation and cleanup of the temp files directory
    /// </summary>
    class WorkingLocation
    {
        public DirectoryInfo Location { get { return location; } }
        public bool IsCreated { get { return location != null; } }

        static readonly string directoryName = "UMod.BuildEngine_TempWorking";

        BuildLog buildLog = null;
        DirectoryInfo location = null;

        public WorkingLocation(BuildLog log)
        {
            buildLog = log;
        }

        // Creates the working folder
        public void Create()
        {
            // Unlike the backup folder the name is fixed, so an existing folder from an earlier
            // build is reused with its contents.
            string workLocation = Path.Combine(BuildLocations.DataLocation, directoryName);

            location = new DirectoryInfo(workLocation);

            if (!location.Exists)
                location.Create();

            buildLog.Message("Created working directory: {0}", location.FullName);
        }

        // Destroys the entire working folder and all mod asssets in it
        public void Cleanup()
        {
            if (!IsCreated)
                return;

            FileSystemUtil.SafeDeleteFolder(location, reccursive: true, deleteReadOnlyFiles: true);
            buildLog.Message("Cleaned up working directory: {0}", location.FullName);

            // Clearing the location makes a second Cleanup call do nothing.
            location = null;
        }
    }
}
