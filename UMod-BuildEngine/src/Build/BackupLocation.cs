using System;
using System.IO;
using UnityEngine;
using UMod.Shared.Editor;

namespace UMod.BuildEngine.Build
{
    /// <summary>
    /// Holds all data reguarding the backup location of originally modified assets
    /// </summary>
    class BackupLocation
    {
        public DirectoryInfo Location { get { return location; } }
        /// <summary>
        /// Stays false until Create is called and again after Cleanup.
        /// </summary>
        public bool IsCreated { get { return location != null; } }

        static readonly string directoryName = "UMod.BuildEngine_TempBackup";

        BuildLog buildLog = null;
        DirectoryInfo location = null;

        public BackupLocation(BuildLog log)
        {
            buildLog = log;
        }

        // Creates the backup folder
        public void Create()
        {
            location = FindAvailableLocation();

            if(!location.Exists)
                location.Create();

            buildLog.Message("Created backup directory: {0}", location.FullName);
        }

        // Destroys the entire backup folder and all mod asssets in it
        public void Cleanup()
        {
            if (!IsCreated)
                return;

            FileSystemUtil.SafeDeleteFolder(location, reccursive: true, deleteReadOnlyFiles: true);
            buildLog.Message("Cleaned up backup directory: {0}", location.FullName);

            // Clearing the location makes a second Cleanup call do nothing.
            location = null;
        }

        // Finds the default Temp location and slowly generates a unique name
        DirectoryInfo FindAvailableLocation()
        {
            string tempLocation = BuildLocations.DataLocation;
            string currentDir = directoryName;

            // Loop until we generate a unique name
            while (Directory.Exists(Path.Combine(tempLocation, currentDir)))
            {
                // Random.Range with integers excludes the upper bound, so the digit is 0 to 8.
                currentDir = currentDir + UnityEngine.Random.Range(0, 9);
            }

            return new DirectoryInfo(Path.Combine(tempLocation, currentDir));
        }
    }
}
