using System;
using UnityEngine;

namespace UMod.Shared.Experimental
{
    /// <summary>
    /// Provides access to the mod resources. You must call Dispose() when done with ModResources instance!
    /// </summary>
    public class ModResources : IDisposable
    {
        /// <summary>
        /// Asset and scene bundles are held separately and both start as null.
        /// </summary>
        private AssetBundle assets = null;
        private AssetBundle scenes = null;

        #region Methods

        /// <summary>
        /// Dispose allocated resources. You should try calling this in a finally block after all host operations are done.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion Methods
    }
}
