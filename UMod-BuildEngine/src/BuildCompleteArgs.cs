/*
 * Carries the outcome of a finished build: an end status, an optional error message and the
 * elapsed time. All three are fixed at construction, and the constructors are internal, so only
 * this assembly creates instances.
 */
using System;
using UnityEngine;
using UnityEditor;


namespace UMod.BuildEngine
{

	public sealed class BuildCompleteArgs
	{
		/// <summary>
		/// True only for Success. Every other status, including the default Unknown, reads as a
		/// failure.
		/// </summary>
		public bool WasSuccessful
		{
			get { return currentStatus == BuildEndStatus.Success; }
		}
		public BuildEndStatus ErrorStatus
		{
			get { return currentStatus; }
		}

        public string ErrorMessage
        {
            get { return errorMessage; }
        }

        public TimeSpan ElapsedBuildTime
        {
            get { return buildTime; }
        }

        BuildEndStatus currentStatus = BuildEndStatus.Unknown;
        string errorMessage = "";
        /// <summary>
        /// MinValue stays here when the status-only constructor is used, marking that no time was
        /// recorded.
        /// </summary>
        TimeSpan buildTime = TimeSpan.MinValue;

		internal BuildCompleteArgs(BuildEndStatus error)
		{
			this.currentStatus = error;
		}

        internal BuildCompleteArgs(BuildEndStatus error, TimeSpan elapsed)
        {
            this.currentStatus = error;
            this.buildTime = elapsed;
        }

        internal BuildCompleteArgs(BuildEndStatus error, string errorMessage, TimeSpan elapsed)
        {
            this.currentStatus = error;
            this.errorMessage = errorMessage;
            this.buildTime = elapsed;
        }
	}
}
