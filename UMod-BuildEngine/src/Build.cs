using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Reflection;
using System.Diagnostics;
using UnityEngine;
using UMod.Shared;
using UMod.Shared.Editor;
using UMod.BuildEngine.Build;
using UMod.BuildEngine.References;
using UMod.Exceptions;


namespace UMod.BuildEngine
{
	/// <summary>
	/// The build context, Provides access to the properties of a build
	/// </summary>
	public sealed class BuildContext
	{
		/// <summary>
		/// The build engine service, That is running within this context
		/// </summary>
		public BuildEngineService Engine { get { return engine; } }
		/// <summary>
		/// Build output information
		/// </summary>
		public BuildOutputInfo BuildOutputInfo { get { return buildOutputInfo; } }
		/// <summary>
		/// Active build configuration
		/// </summary>
		public BuildConfig BuildConfig { get { return buildConfig; } }
		/// <summary>
		/// Mod folder directory
		/// </summary>
		public string ModFolder { get { return modFolder; } }
		/// <summary>
		/// Current build result
		/// </summary>
		internal ModBuild BuildResult { get { return buildResult; } }
		/// <summary>
		/// Build progress information
		/// </summary>
		public BuildProgress Progress { get { return buildProgress; } }
		/// <summary>
		/// Build log information
		/// </summary>
		public BuildLog Report { get { return buildLog; } }
		/// <summary>
		/// Build timer information
		/// </summary>
		public BuildTimer Timer { get { return buildTimer; } }
		/// <summary>
		/// Current build assets
		/// </summary>
		public BuildAssets BuildAssets { get { return buildAssets; } }
		/// <summary>
		/// Current build scripts
		/// </summary>
		public BuildScripts BuildScripts { get { return buildScripts; } }
		/// <summary>
		/// Current build assemblies
		/// </summary>
		public BuildAssemblies BuildAssemblies { get { return buildAssemblies; } }
		/// <summary>
		/// Current build references
		/// </summary>
		public BuildReferences BuildReferences { get { return buildReferences; } }
		/// <summary>
		/// Working location
		/// </summary>
		internal WorkingLocation WorkingLocation { get { return workingLocation; } }
		/// <summary>
		/// backup location
		/// </summary>
		internal BackupLocation BackupLocation { get { return backupLocation; } }
		/// <summary>
		/// Asset location
		/// </summary>
		internal AssetLocation AssetLocation { get { return assetLocation; } }

		BuildEngineService engine = null;

		string modFolder = string.Empty;

		BuildOutputInfo buildOutputInfo = null;
		BuildConfig buildConfig = null;

		ModBuild buildResult = new ModBuild();
		BuildProgress buildProgress = new BuildProgress();
		BuildLog buildLog = new BuildLog();
		BuildTimer buildTimer = new BuildTimer();
		BuildAssets buildAssets = new BuildAssets();
		BuildScripts buildScripts = new BuildScripts();
		BuildAssemblies buildAssemblies = new BuildAssemblies();
		/// <summary>
		/// Left null until the constructor, because it needs the mod name and version from the
		/// output info.
		/// </summary>
		BuildReferences buildReferences = null;
		WorkingLocation workingLocation = null;
		BackupLocation backupLocation = null;
		AssetLocation assetLocation = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="UMod.BuildEngine.BuildContext"/> class.
		/// </summary>
		/// <param name="engine">The build engine service</param>
		/// <param name="output">The output location and mod information</param>
		/// <param name="config">The build configuration</param>
		/// <param name="modFolder">The mod folder</param>
		internal BuildContext(BuildEngineService engine, BuildOutputInfo output, BuildConfig config, string modFolder)
		{
			this.engine = engine;
			this.buildOutputInfo = output;
			this.buildConfig = config;
			this.modFolder = modFolder;
			// Report is usable here because field initializers create buildLog before the
			// constructor body runs.
			this.workingLocation = new WorkingLocation(Report);
			this.backupLocation = new BackupLocation(Report);
			this.assetLocation = new AssetLocation(this.modFolder);

			// output must be non-null; a null ModVersion is left for validation to reject.
			buildReferences = new BuildReferences(output.ModName,output.ModVersion == null ? null : output.ModVersion.ToString());
		}
	}
}
namespace UMod.BuildEngine
{
	/// <summary>
	/// Represents a build processor, A custom processor that will run all the assets of a particular build
	/// </summary>
	public abstract class BuildProcessor
	{
		/// <summary>
		/// Called before build processors are run
		/// </summary>
		public static Action<BuildProcessorStage, BuildContext> beforeRunProcessors;
		/// <summary>
		/// Called after build processors are run
		/// </summary>
		public static Action<BuildProcessorStage, BuildContext> afterRunProcessors;

		/// <summary>
		/// Gets the collection of processors loaded internally by the builder
		/// </summary>
		public static IEnumerable<BuildProcessor> LoadedProcessors { get { return processors; } }
		/// <summary>
		/// Gets the number of processors loaded internally by the builder
		/// </summary>
		public static int LoadedProcessorCount { get { return processors.Count; } }

        /// <summary>
        /// Gets the name of the processor
        /// </summary>
        public string Name { get { return name; } }
        /// <summary>
        /// Gets the custom build processor definition
        /// </summary>
        public UModBuildProcessorAttribute Attribute { get { return attribute; } internal set { attribute = value; } }

		string name = string.Empty;
		UModBuildProcessorAttribute attribute = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:UMod.BuildEngine.BuildProcessor"/> class.
		/// </summary>
		public BuildProcessor()
		{
			// The full type name including namespace, used in the build log.
			name = GetType().ToString();
		}

		/// <summary>
		/// Determines whether this instance supports the specified build asset.
		/// </summary>
		/// <returns><c>true</c> if this instance is processor for the specified asset; otherwise, <c>false</c>.</returns>
		/// <param name="extension">extension</param>
		public bool IsProcessorForAsset(string extension)
		{
			// Case-insensitive, so ".PNG" matches ".png". Attribute must have been assigned first,
			// as LoadAssetProcessors does.
			return (string.Compare(attribute.AssetExtension, extension, true) == 0);
		}

		/// <summary>
		/// Processes the asset.
		/// </summary>
        public abstract void ProcessAsset(BuildContext context, BuildAsset asset);
		
		/// <summary>
		/// Loads all custom asset processors attached to the project domain (Invoked during a build)
		/// </summary>
		/// <returns>The asset processors.</returns>
		internal static IEnumerable<BuildProcessor> LoadAssetProcessors()
		{
			// Cleared on every call so repeated builds do not stack duplicate instances of the
			// same processor type.
			processors.Clear();

			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

			foreach (Assembly assembly in assemblies)
			{
				Type[] assemblyTypes = assembly.GetTypes();

				for (int i = 0; i < assemblyTypes.Length; i++)
				{
					Type assemblyType = assemblyTypes[i];

					if (!ModReflect.HasAttribute<UModBuildProcessorAttribute>(assemblyType, false))
						continue;

					UModBuildProcessorAttribute attribute = ModReflect.GetAttribute<UModBuildProcessorAttribute>(assemblyType, false);

					// A type carrying the attribute but not deriving from BuildProcessor is logged
					// as a warning and skipped, not treated as an error.
					if (!typeof(BuildProcessor).IsAssignableFrom(assemblyType))
					{
						Log.Warning(typeof(BuildProcessor), "Custom asset processor '", assemblyType, "' must inherit from '", typeof(BuildProcessor), "'");
						continue;
					}

					// Needs a public parameterless constructor; Activator.CreateInstance throws
					// otherwise, and that exception leaves the enumeration.
					BuildProcessor processor = (BuildProcessor)Activator.CreateInstance(assemblyType);

					// Set after construction, so Attribute is still null while a processor's
					// constructor runs.
					processor.Attribute = attribute;

					processors.Add(processor);
					// Loading is lazy. Nothing is scanned or created until the caller enumerates,
					// and each processor is added to the static list just before it is handed out.
					yield return processor;
				}
			}

			// Runs only after the caller has enumerated every processor. A caller that stops
			// partway leaves the list unsorted; lower Priority sorts first, so 1 comes before 5.
			processors.Sort((a, b) => a.attribute.Priority.CompareTo(b.attribute.Priority));
		}

        private static List<BuildProcessor> processors = new List<BuildProcessor>();
	}
}
namespace UMod.BuildEngine
{
	/// <summary>
	/// Represents an external reference. Inherited by <see cref="UMod.BuildEngine.BuildReferences"/>
	/// </summary>
	public class BuildReference
	{
		/// <summary>
		/// Gets the name information.
		/// </summary>
		public IModNameInfo NameInfo { get { return nameInfo; } }
		/// <summary>
		/// The reference info
		/// </summary>
		public IModNameInfo[] ReferenceInfo { get { return referenceInfo; } }
		
		internal ModNameInfo nameInfo = new ModNameInfo();
		internal ModNameInfo[] referenceInfo = new ModNameInfo[0];
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:UMod.BuildEngine.BuildReference"/> class.
		/// </summary>
		/// <param name="modName">Mod name.</param>
		/// <param name="modVersion">Mod version.</param>
		public BuildReference(string modName, string modVersion)
		{
			nameInfo.ModName = modName;
			nameInfo.ModVersion = modVersion;
		}
		
		public void AddReferenceName(string name, string version)
		{
			ModNameInfo info = new ModNameInfo();
			
			info.ModName = name;
			info.ModVersion = version;
			
			// Grows the array by one entry per call; the same name and version can be added more
			// than once.
			ArrayUtility.Add(ref referenceInfo, info);
		}
	}

	/// <summary>
	/// Represents a build reference, These are any additional mod references needed during the build process
	/// </summary>
	public sealed class BuildReferences : BuildReference
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:UMod.BuildEngine.BuildReferences"/> class.
		/// </summary>
		/// <param name="modName">Mod name.</param>
		/// <param name="modVersion">Mod version.</param>
		public BuildReferences(string modName, string modVersion) : base(modName, modVersion)
		{
		}
		
		/// <summary>
		/// Adds a reference from a mod path
		/// </summary>
        /// <param name="path">Path to directory where the mod's <see cref="UMod.Shared.ModInfo"/> resides</param>
        /// <returns>Returns whether the reference was resolved</returns>
		public bool AddReferencePath(string path)
		{
			try
			{
				ModInfo info = ReferenceLoader.ReferenceOnlyModInfoLoadFromPath(path);

                if (info == null)
                {
                    return false;
                }

				DirectoryInfo dependencyDirectory = new DirectoryInfo(path);
				// The given path is the mod's own folder. Its parent is registered as a search
				// directory so sibling mods in the same folder can be found by name later.
				dependencyDirectory = dependencyDirectory.Parent;

				if (dependencyDirectory.Exists)
				{
					ReferenceLoader.AddRefrenceDirectory(dependencyDirectory.FullName);
				}

				AddReferenceName(info.NameInfo.ModName, info.NameInfo.ModVersion);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

        /// <summary>
        /// Iterate through dependencies and check if they exist
        /// </summary>
        /// <returns></returns>
        public bool CheckForLoadable()
        {
            Stack<BuildReference> stack = new Stack<BuildReference>();
            HashSet<string> loaded = new HashSet<string>();

            stack.Push(this);

            while (stack.Count > 0)
            {
                BuildReference dependency = stack.Pop();

                foreach(ModNameInfo nameInfo in dependency.referenceInfo)
                {
                    // Each mod is loaded and walked once, so a cycle ends here and is reported by
                    // CheckForCircularReference.
                    if (!loaded.Add(nameInfo.ModName + " " + nameInfo.ModVersion))
                        continue;

                    // Returns false at the first reference, direct or indirect, that cannot be loaded.
                    ModInfo info = ReferenceLoader.ReferenceOnlyModInfoLoad(nameInfo.ModName, nameInfo.ModVersion);

                    if (info == null)
                        return false;

                    BuildReference reference = new BuildReference(info.NameInfo.ModName, info.NameInfo.ModVersion);

                    foreach (IModNameInfo dependencyInfo in info.ReferenceInfo)
                        reference.AddReferenceName(dependencyInfo.ModName, dependencyInfo.ModVersion);

                    stack.Push(reference);
                }
            }

            return true;
        }
		/// <summary>
		/// Checks circular reference 
		/// </summary>
		/// <returns><c>true</c>, if circular references were found, <c>false</c> otherwise.</returns>
		public bool CheckForCircularReference()
		{
			Stack<BuildReference> stack = new Stack<BuildReference>();
			Stack<HashSet<string>> paths = new Stack<HashSet<string>>();

			stack.Push(this);
			paths.Push(new HashSet<string>());

			while (stack.Count > 0)
			{
				BuildReference dependency = stack.Pop();
				HashSet<string> checkedDependencies = paths.Pop();

				// Cycles are detected by mod name only; the version plays no part in this check.
				if (checkedDependencies.Contains(dependency.nameInfo.ModName))
				{
					return true;
				}

				checkedDependencies.Add(dependency.nameInfo.ModName);

				foreach (ModNameInfo nameInfo in dependency.referenceInfo)
				{
					ModInfo info = ReferenceLoader.ReferenceOnlyModInfoLoad(nameInfo.ModName, nameInfo.ModVersion);

					// An unresolvable reference throws here, unlike AddReferencePath and
					// CheckForLoadable, which report failure by returning false.
					if (info == null)
						throw new ModNotLoadedException("Failed to load referenced mod");

					// A fresh node is built from the loaded ModInfo so its own references are
					// walked in turn.
					BuildReference reference = new BuildReference(info.NameInfo.ModName, info.NameInfo.ModVersion);

					foreach (IModNameInfo refereneInfo in info.ReferenceInfo)
						reference.AddReferenceName(refereneInfo.ModName, refereneInfo.ModVersion);

					stack.Push(reference);
					paths.Push(new HashSet<string>(checkedDependencies));
				}
			}

			return false;
		}
	}
}
namespace UMod.BuildEngine
{
	/// <summary>
	/// Represents a build script, these are scripts referenced during the build process
	/// </summary>
	public sealed class BuildScripts
	{
		/// <summary>
		/// Gets the number of registered script source files
		/// </summary>
        public int ScriptCount { get { return scriptFiles.Count; } }
		/// <summary>
		/// Gets whether we have registered script source files
		/// </summary>
		public bool HasScripts { get { return (scriptFiles.Count > 0); } }
        /// <summary>
        /// Gets the source files
        /// </summary>
        public string[] SourceFiles { get { return scriptFiles.ToArray(); } }

		List<string> scriptFiles = new List<string>();

		/// <summary>
		/// Registers a script path, returns whether the script path was registered
		/// </summary>
		/// <returns><c>true</c>, if script path was registered, <c>false</c> otherwise.</returns>
		/// <param name="scriptFile">The path to the script to register</param>
		public bool RegisterScriptForBuild(string scriptFile)
		{
			if (string.IsNullOrEmpty(scriptFile))
				return false;

			// Paths that do not exist on disk are rejected, so only real files reach the compiler
			// list.
			if (!File.Exists(scriptFile))
				return false;

			// An already registered path still counts as success. Matching is by exact string, not
			// by resolved file.
			if (scriptFiles.Contains(scriptFile))
				return true;

			scriptFiles.Add(scriptFile);
			return true;
		}
	}
}
namespace UMod.BuildEngine
{
    /// <summary>
    /// Represents a build time clock that can be started and stoped
    /// </summary>
    public struct BuildClock
    {
        /// <summary>
        /// BuildClock is a struct, but it holds a reference to a Stopwatch, so copies of a clock
        /// share and drive the same timer.
        /// </summary>
        internal Stopwatch timer;

        private bool IsTiming
        {
            get
            {
                return timer.IsRunning;
            }
        }

        /// <summary>
        /// Gets the time stamp of this clock using the current time
        /// </summary>
        public TimeSpan TimeStamp
        {
            get
            {
                return timer.Elapsed;
            }
        }

        /// <summary>
        /// Starts this clock, Starts counting against elapsed time
        /// </summary>
        public void Start(bool restart = false)
        {
            // A restart resets elapsed time to zero before starting. Without it, Start resumes
            // from the previous total.
            if(restart)
                timer.Reset();
            timer.Start();
        }

        /// <summary>
        /// Stops this clock, Stops measuring elapsed time
        /// </summary>
        public void Stop()
        {
            timer.Stop();
        }

        public override string ToString()
        {
            return ToString(false);
        }

        public string ToString(bool includeMilliseconds)
        {
            if (includeMilliseconds)
            {
                // Only the hours component is shown, so 25 hours prints as 01. D2 pads to two
                // digits at least, e.g. 5 secs gives "05" and 250 msecs gives "250".
                return string.Format("({0:D2} hrs, {1:D2} mins, {2:D2} secs), {3:D2} msecs", timer.Elapsed.Hours, timer.Elapsed.Minutes, timer.Elapsed.Seconds, timer.Elapsed.Milliseconds);
            }
            else
            {
                return string.Format("({0:D2} hrs, {1:D2} mins, {2:D2} secs)", timer.Elapsed.Hours, timer.Elapsed.Minutes, timer.Elapsed.Seconds);
            }
        }
    }
}
namespace UMod.BuildEngine
{
	/// <summary>
	/// Represents a timer that tracks the current time of the build process
	/// </summary>
	public sealed class BuildTimer
	{
		/// <summary>
		/// A default BuildClock has a null Stopwatch, so one must be supplied here before any call.
		/// </summary>
		BuildClock buildTimer = new BuildClock { timer = new Stopwatch() };

		/// <summary>
		/// Gets the time stamp of the build.
		/// </summary>
        public TimeSpan TimeStamp { get { return buildTimer.TimeStamp; } }

		/// <summary>
		/// Creates a new Build Clock
		/// </summary>
		/// <returns></returns>
		public BuildClock CreateTimer()
		{
			// Each created clock has its own Stopwatch, started from zero and independent of the
			// build timer.
			BuildClock bclock = new BuildClock { timer = new Stopwatch() };

			bclock.Start(true);

			return bclock;
		}
		/// <summary>
		/// Starts a new timing operation
		/// </summary>
		internal void BeginTiming()
		{
			buildTimer.Start(true);
		}
		/// <summary>
		/// Stops the current time operation from running
		/// </summary>
		internal void StopTiming()
		{
			buildTimer.Stop();
		}

		public override string ToString()
		{
			return buildTimer.ToString();
		}

		public string ToString(bool includeMilliseconds)
		{
			return buildTimer.ToString(includeMilliseconds);
		}
	}	
}
namespace UMod.BuildEngine
{
	/// <summary>
	/// Represents the build engine service, Runs the build process of a mod and supports asset processing
	/// </summary>
	public sealed class BuildEngineService
    {
        /// <summary>
        /// Invoked when the engine needs to generate a unique byte array identifier for the build
        /// </summary>
        public event Func<int, byte[]> OnGenerateModIdentifier;

        /// <summary>
        /// Gets or sets the active configuration of these builds. If null, The default configuration is used <see cref="UMod.BuildEngine.BuildConfig"/>
        /// </summary>
        public BuildConfig CurrentConfig { get { return config; } set { config = value; } }
		/// <summary>
		/// Gets whether the build engine is currently building a mod
		/// </summary>
		public bool IsBuilding { get { return isBuilding; } }
		/// <summary>
		/// Gets the log location.
		/// </summary>
		/// <value>The log location.</value>
        public static string LogLocation { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "uMod Exporter 2.0/Build.log"); } }

        BuildConfig config = BuildConfig.defaultConfig;
		BuildContext context = null;
		BuildSequence sequence = null;
		Action<BuildCompleteArgs, string> callback = null; 

		/// <summary>
		/// Static, so the one-build-at-a-time rule applies across every BuildEngineService
		/// instance, not per instance.
		/// </summary>
		static bool isBuilding = false;

        public BuildEngineService()
        {
        }
		/// <summary>
		/// Builds a mod from the given mod folder, Generating a bundle. This is the main method for running the build process
		/// </summary>
		/// <param name="modFolder">Mod folder, This should be a sub folder of usually Assets (But not strictly) containing all the assets, scripts, using the naming conventions outlined by uMod. (ie. Scripts/, Bundles/, Plugins/)</param>
		/// <param name="buildInfo">Build information about the build, such as mod name, author, mod version, etc</param>
		/// <param name="callback">Callback delegate, Invoked when the build process has been completed or failed</param>
		public void BuildMod(string modFolder, BuildOutputInfo buildInfo, Action<BuildCompleteArgs, string> callback)
		{
			// Checked before any state is touched, so a rejected call leaves the running build's
			// context and callback intact.
			if (isBuilding)
				throw new InvalidOperationException("Build conflict, You cannot run multiple builds at the same time. Ensure that any other builds have fully completed before attempting to build");
			if(buildInfo == null)
				throw new ArgumentNullException("The build output information cannot be null");
			if (callback == null)
				throw new ArgumentNullException("The build engine requires a delegate callback for when the task is complete");

			// Stored before validation because FailBuild invokes it on every failure path below.
			this.callback = callback;

            // A relative path is resolved against the process's current directory.
            if (!string.IsNullOrEmpty(modFolder) && !Path.IsPathRooted(modFolder))
            {
                // Convert relative path to absolute
                DirectoryInfo directoryInfo = new DirectoryInfo(modFolder);
                modFolder = directoryInfo.FullName;
            }

			//Make sure a output directory was specified
			if (string.IsNullOrEmpty(buildInfo.OutputDirectory))
				buildInfo.OutputDirectory = BuildLocations.ProjectLocation;
			//If none, Add the default config
			if (config == null)
				config = BuildConfig.defaultConfig;
			//Set the context for this build
			context = new BuildContext(this, buildInfo, config, modFolder);
			//Set the build logging mode
            Log.SetLogMode(config.LogDetail);
            //Create a new build sequence from the context
			sequence = new BuildSequence(context);
			//Set the mod name for progress tracking
			context.Progress.modName = buildInfo.ModName;
            //Setup log output
            using (Stream stream = GetLogFileStream(FileMode.Create, FileAccess.Write))
            {
                context.Report.SetOutputLocation(stream);
                LogStartInfo();
                //Check if mod folder is valid
                if (!IsValidModFolder(modFolder))
                {
                    // The reason is recomputed only to choose the log message; the build fails
                    // either way.
                    switch (GetInvalidModFolderReason(modFolder))
                    {
                        case InvalidModFolderReason.EmptyPath:
                            Log.Error(this, "The specified mod folder path is either null or empty");
                            break;
                        case InvalidModFolderReason.NotFound:
                            Log.Error(this, "The specified mod folder path could not be found");
                            break;
                        case InvalidModFolderReason.IsAssets:
                            Log.Error(this, "The specified mod folder path points to the 'Assets' folder which is not allowed. Please select a subfolder of 'Assets' as the mod folder");
                            break;
                        case InvalidModFolderReason.NotChildOfAssets:
                            Log.Error(this, "The specified mod folder path is not located within the current Unity project. Please specify a sub folder of 'Assets' as the mod folder");
                            break;
                    }
                    FailBuild(BuildEndStatus.Invalid, "Invalid mod folder path. Make sure a correctly formatted path is supplied");
                    return;
                }
                //Check if output information is valid
                if (!IsValidOutput(buildInfo))
                {
                    switch (GetInvalidModOutputReason(buildInfo))
                    {
                        case InvalidModOutputReason.EmptyName:
                            Log.Error(this, "The specified mod name is either null or empty");
                            break;
                        case InvalidModOutputReason.VersionFormat:
                            Log.Error(this, "The specified mod version is incorrectly formatted. Please use the format 'X.X.X'");
                            break;
                    }
                    FailBuild(BuildEndStatus.Invalid, "Invalid build output info. Make sure all required information is supplied");
                    return;
                }

                // The identity is created before timing starts, so it is not counted in the build
                // time.
                context.BuildResult.modIdentity = GenerateUniqueIdentifier(buildInfo.ModName, buildInfo.ModVersion.ToString());

                // Set only after validation passes. Earlier failures go through FailBuild, which
                // sets it to false regardless.
                isBuilding = true;
                context.Timer.BeginTiming();
                //Create another timer for tracking elapsed time
                BuildClock timer = context.Timer.CreateTimer();

                context.Report.Header("Loading asset processors");
                //Logging
                foreach(BuildProcessor processor in BuildProcessor.LoadAssetProcessors())
                {
                    context.Report.Message("Loading asset processor: {0}, for asset type '{1}'", processor.Name, processor.Attribute.AssetExtension);
                }
                // Labelled with the most recent header, "Loading asset processors", since
                // DumpTaskInfo reports lastTask.
                context.Report.DumpTaskInfo(timer.ToString(true));
                //Add external references
                if (config.ReferencePaths != null)
                {
                    // The first unresolved reference aborts the build. References added before it
                    // stay recorded in the context.
                    foreach (string referencePath in config.ReferencePaths)
                    {
                        bool successful = context.BuildReferences.AddReferencePath(referencePath);

                        if (!successful)
                        {
                            FailBuild(BuildEndStatus.Failed, "The referenced mod '" + referencePath + "' could not be resolved. Is the specified path correct");
                            return;
                        }
                    }
                }
                //Run build sequence
                sequence.Run();
            }
            //Close any background resources
            context.Progress.CloseProgressWindow();
		}

		/// <summary>
		/// Fails the build, Logging the outcome and invoking the callback (this is a internal function, Called from inside the build sequence
		/// </summary>
		/// <param name="error">Why the build failed</param>
		/// <param name="message">Error message</param>
		internal void FailBuild(BuildEndStatus error, string message)
		{
			// Cleanup runs before the callback, so the callback sees the build already torn down.
			sequence.RunCleanup();
			//Get rid of any resources
			context.Progress.CloseProgressWindow();

			context.Timer.StopTiming();

			LogEndInfo(error);
			UnityEngine.Debug.LogError("BUILD FAILED!");
			// Cleared before the callback, so a callback may start another build straight away.
			isBuilding = false;
			//Invoke callback
			callback(new BuildCompleteArgs(error, message, context.Timer.TimeStamp), "");
		}

		/// <summary>
		/// Completes the build, Finalizing any data and the outcome log
		/// </summary>
		internal void CompleteBuild()
		{
			//Close any background resources
			context.Progress.CloseProgressWindow();

			context.Timer.StopTiming();

			context.Report.Space();
			context.Report.Message("Inclusive build time: {0}", context.Timer.ToString(true));
			LogEndInfo(BuildEndStatus.Success);
			UnityEngine.Debug.Log("BUILD SUCCEEDED!");
			isBuilding = false;
			//Invoke call back
            callback(new BuildCompleteArgs(BuildEndStatus.Success, context.Timer.TimeStamp), context.BuildOutputInfo.ModOutputDirectory);
		}

        private ModIdentity GenerateUniqueIdentifier(string modName, string modVersion)
        {
            byte[] userbytes = null;
            // Exceptions from identifier handlers are swallowed, so a faulty subscriber cannot
            // stop the build here.
            try
            {
                userbytes = ModEvent.Invoke(OnGenerateModIdentifier, ModIdentifier.identifierLength);
            }
            catch
            {
                // Ignore errors
            }

            // A generated identifier is the default whenever no handler bytes are used.
            ModIdentifier identifier = ModIdentifier.GeneratePotentiallyUnique();

            if (userbytes != null)
            {
                identifier = (ModIdentifier)userbytes;
            }

            return new ModIdentity(modName, modVersion, identifier);
        }

		/// <summary>
		/// Logs a start of a build
		/// </summary>
		void LogStartInfo()
		{
			context.Report.Message("uMod 2.0 Build Engine ({0}), EldeDex", ModVersion<UModBuildEngineVersion>.VersionString);
			context.Report.Header("Build started!");
			context.Report.Message("Mod Name: {0}", context.BuildOutputInfo.ModName);
			context.Report.Message("Mod Version: {0}", context.BuildOutputInfo.ModVersion);
			context.Report.Message("Mod Author: {0}", context.BuildOutputInfo.ModAuthor);
			context.Report.Message("Mod Description: {0}", context.BuildOutputInfo.ModDescription);
			context.Report.Space();
			context.Report.Message("Mod Folder: {0}", context.ModFolder);
			context.Report.Message("Output Folder: {0}", context.BuildOutputInfo.OutputDirectory);
			context.Report.Header("System Info");
			context.Report.DumpSystemInfo();
		}

		/// <summary>
		/// Logs the end of a build
		/// </summary>
		void LogEndInfo(BuildEndStatus status)
		{
			context.Report.Header("Build Finished!");
			context.Report.Message("Build Result: {0}", status);
			context.Report.DumpTaskInfo(context.Timer.ToString(true));
			context.Report.Message("Inclusive build time: {0}", context.Timer.ToString(true));
		}

		/// <summary>
		/// Determines whether the build context mod folder are valid
		/// </summary>
		/// <returns><c>true</c> if this instance is valid mod folder; otherwise, <c>false</c>.</returns>
		public static bool IsValidModFolder(string modFolderPath)
		{
			return (GetInvalidModFolderReason(modFolderPath) == InvalidModFolderReason.None);
		}

		/// <summary>
		/// Determines whether the specified build information is valid
		/// </summary>
		/// <returns><c>true</c> if this instance is valid build info the specified info; otherwise, <c>false</c>.</returns>
		/// <param name="info">Information.</param>
		public static bool IsValidOutput(BuildOutputInfo info)
		{
			return (GetInvalidModOutputReason(info) == InvalidModOutputReason.None);
		}

		/// <summary>
		/// Determines why a source path is not valid
		/// </summary>
		/// <returns>The invalid mod folder reason.</returns>
		/// <param name="modFolderPath">Mod folder path.</param>
		public static InvalidModFolderReason GetInvalidModFolderReason(string modFolderPath)
		{
			//Make sure the folder in not null or empty
			if (string.IsNullOrEmpty(modFolderPath))
				return InvalidModFolderReason.EmptyPath;
			//Make sure the folder exist
			if (!Directory.Exists(modFolderPath))
				return InvalidModFolderReason.NotFound;
			//Make sure we are on a valid directory
			DirectoryInfo sourceDirectory = new DirectoryInfo(modFolderPath);
			// Application.dataPath is the project's Assets folder; the mod folder must sit beneath
			// it but not be it.
			DirectoryInfo assetDirectory = new DirectoryInfo(BuildLocations.AssetsLocation);
			//Make sure we are not selecting our Assets folder
			if (FileSystemUtil.CheckDirectoryEquality(assetDirectory, sourceDirectory))
				return InvalidModFolderReason.IsAssets;
			//Make sure we are a sub directory of the of our project location
			if (!FileSystemUtil.IsSubDirectoryOfAssets(sourceDirectory))
				return InvalidModFolderReason.NotChildOfAssets;
			//All good
			return InvalidModFolderReason.None;
		}

		/// <summary>
		/// Determines why a build information is not valid
		/// </summary>
		/// <returns>The invalid mod output reason.</returns>
		/// <param name="outputInfo">Output info.</param>
		public static InvalidModOutputReason GetInvalidModOutputReason(BuildOutputInfo outputInfo)
		{
			if (outputInfo == null)
				throw new ArgumentNullException("outputInfo");
			//If we have an empty or null name
			if(string.IsNullOrEmpty(outputInfo.ModName))
				return InvalidModOutputReason.EmptyName;
			//If we don't have a correct version format
			if(outputInfo.ModVersion == null)
				return InvalidModOutputReason.VersionFormat;
			return InvalidModOutputReason.None;
		}

		/// <summary>
		/// The file log stream.
		/// </summary>
		public static Stream GetLogFileStream(FileMode mode, FileAccess access)
		{
            // Creates the log folder on first use. FileShare.ReadWrite lets other readers open the
            // log while a build writes it.
            Directory.CreateDirectory(Path.GetDirectoryName(LogLocation));
            return File.Open(LogLocation, mode, access, FileShare.ReadWrite);
		}
	}
}
namespace UMod.BuildEngine
{
	/// <summary>
	/// Represents all the internal common build files, This is a internal class not accessible to the public API (a uMod mod)
	/// </summary>
	internal static class BuildFiles
	{
		public const string scriptExtension = ".cs";

		public const string assetExtension = ".asset";

		public const string sceneExtension = ".unity";

		public const string prefabExtension = ".prefab";

		public const string assemblyExtension = ".dll";

		public const string pdbDebugExtension = ".pdb";

		public const string mdbDebugExtension = ".mdb";

		public const string metaExtension = ".meta";

		public const string packagedAssembly = ".bytes";

		public const string unityAssembly = "Assembly-CSharp";

		public const string umodAssembly = "UModCompiled";

		public const string mainBundleOutputName = "UMod_BuildCoreBundle";

		public const string resourcesBundleOuputName = "UMod_BuildResourcesBundle";

		public static string[] explicitExcludeExtensions = new string[] { ".meta" };

		/// <summary>
		/// The empty entry excludes files that have no extension at all.
		/// </summary>
		public static string[] excludedExtensions = new string[] { ".mb", ".rtf", ".controller", ".giparams", ".meta", ".cs", ".js", ".unitypackage", "" };

		public static string[] excludedFiles = new string[] { "UMod-BuildEngine", "UMod-Exporter", "UMod-Compiler", "UMod-Shared", "UMod-Shared-Editor", "UMod-Interface", "UMod-Interface-Editor" };

		public static string[] excludedReferences = new string[] { "UnityEditor", "UMod.Shared.Editor", "UMod.Interface.Editor", "UMod.Editor" };

		public static string[] excludedDirectories = new string[] { "UMod", "UModExporter", "UModLite" };
	}
}
namespace UMod.BuildEngine
{
	/// <summary>
	/// Represents all the internal build paths the build engine uses
	/// </summary>
	internal static class BuildLocations
	{
		/// <summary>
		/// Where are the assets safely stored at
		/// </summary>
		public static string AssetsLocation { get { return Application.dataPath; } }
		/// <summary>
		/// Where the persistent data is stored at
		/// </summary>
		public static string DataLocation { get { return Application.persistentDataPath; } }
		/// <summary>
		/// Where our Unity3D project is located
		/// </summary>
		public static string ProjectLocation { get { return new DirectoryInfo(AssetsLocation).Parent.FullName; } }
		/// <summary>
		/// Where the cached managed assemblies are located
		/// </summary>
		public static string AssemblyLocation { get { return Path.Combine(ProjectLocation, "Library/ScriptAssemblies"); } }
	}
}
namespace UMod.BuildEngine
{
	/// <summary>
	/// Represents an internal build log, Writes the information of a build to a log stream
	/// </summary>
	public class BuildLog
	{
		public static readonly string tab = "\t";
		public static readonly string separator = "-----------------------------------------------------------------------------------";

		public static readonly string infoTag = "INFO:";
		public static readonly string warningTag = "WARNING:";
		public static readonly string errorTag = "ERROR:";

		private const int INFO = 1;
		private const int WARNING = 2;
		private const int ERROR = 3;

		/// <summary>
		/// The current indent level for logging, Write logged messages will be indented by the next indent level
		/// </summary>
		public int IndentLevel { get { return indentLevel; } set { indentLevel = value; } }

		StreamWriter output = null;

		string lastTask = string.Empty;

		int indentLevel = 0;

		List<string> warnings = new List<string>();
		List<string> errors = new List<string>();

		/// <summary>
		/// Sets the log output location
		/// </summary>
		/// <param name="stream">The output stream.</param>
		public void SetOutputLocation(Stream stream)
		{
			// Flushed after every write, so the whole log is in the file when BuildMod closes it.
			output = new StreamWriter(stream) { AutoFlush = true };
		}

		/// <summary>
		/// Adds a empty space to the log (This is just the same as writing a empty line)
		/// </summary>
		public void Space()
		{
			WriteToStream();
		}

		/// <summary>
		/// Logs a regular message
		/// </summary>
		/// <param name="message">Message.</param>
		public void Message(string message, params object[] args)
		{
			string messageToSend = message;

			// Formatting happens only when arguments are given, so a message with literal braces
			// and no arguments is written unchanged.
			if(args != null && args.Length > 0)
				messageToSend = string.Format(message, args);

			WriteToStream(INFO, messageToSend);
		}

		/// <summary>
		/// Logs a warning message
		/// </summary>
		/// <param name="message">Message.</param>
		public void Warning(string message, params object[] args)
		{
			string messageToSend = message;
			
			if(args != null && args.Length > 0)
				messageToSend = string.Format(message, args);

			WriteToStream(WARNING, messageToSend);
			warnings.Add(message);
		}

		/// <summary>
		/// Logs a error message
		/// </summary>
		/// <param name="message">Message.</param>
		public void Error(string message, params object[] args)
		{
			string messageToSend = message;
			
			if(args != null && args.Length > 0)
				messageToSend = string.Format(message, args);

			WriteToStream(ERROR, messageToSend);
			errors.Add(message);
		}

		/// <summary>
		/// Dumps the current call stack
		/// </summary>
		public void DumpCallStack()
		{
			StackTrace callStack = new StackTrace();

			Space();
			WriteToStream("[Stack trace]");

			for (int i = 0; i < callStack.FrameCount; i++)
			{
				StackFrame frame = callStack.GetFrame(i);

				WriteToStream(frame.GetMethod().ToString());
			}

			Space();
		}

		/// <summary>
		/// Dumps the system info, Platform, operating system, device name, Graphics device name
		/// </summary>
		public void DumpSystemInfo()
		{
			Space();

			string systemInfo = SupportUtility.GetCurrentHardwareSoftware();

			// Splits on '\n' only; any '\r' from CRLF text stays at the end of each line.
			string[] systemInfoLines = systemInfo.Split('\n');

			foreach (string info in systemInfoLines)
			{
				WriteToStream(info);
			}

			Space();
		}

		/// <summary>
		/// Writes information of the task we ended at
		/// </summary>
		public void DumpTaskInfo(string duration = "unknown")
		{
			Space();

			WriteToStream("[End task: " + lastTask + "]");
			WriteToStream("Duration: " + duration);
			WriteToStream("Warnings: " + this.warnings.Count);
			WriteToStream("Errors: " + this.errors.Count);

			Space();
		}

		/// <summary>
		/// Logs a header
		/// </summary>
		/// <param name="header">Header.</param>
		public void Header(string header, bool includeSeparator = true)
		{
			Space();

			if (includeSeparator)
			{
				WriteToStream(separator);
				Space();
			}

			WriteToStream("[" + header + "]");
			Space();

			// Remembered so the next DumpTaskInfo names this header as the finished task.
			lastTask = header;
		}

		void WriteToStream()
		{
			if(output != null)
				output.WriteLine();
		}
		void WriteToStream(string message)
		{
			// Level 0 matches no case, so plain lines carry no INFO/WARNING/ERROR tag.
			WriteToStream(0, message);
		}

		void WriteToStream(int level, string message)
		{
			// With no output set, messages are dropped silently, not buffered for later.
			if (output == null) return;

			switch (level)
			{
				case INFO:
					output.Write(infoTag);
					break;
				case WARNING:
					output.Write(warningTag);
					break;
				case ERROR:
					output.Write(errorTag);
					break;
			}

			output.Write(GetTabString());
			output.Write(message);

			output.WriteLine();
		}

		string GetTabString()
		{
			// Always at least one tab: indent 0 gives one tab, indent 2 gives three.
			string resultTabString = tab;

			for (int i = 0; i < indentLevel; i++)
				resultTabString += tab;

			return resultTabString;
		}
	}
}
namespace UMod.BuildEngine
{
    /// <summary>
    /// Represents build output information the build engine will use during building, Such as output location and mod version
    /// </summary>
    [Serializable]
    public sealed class BuildOutputInfo
    {
		/// <summary>
		/// Gets the output bundle path
		/// </summary>
        public string OutputDirectory { get { return outputDirectory; } internal set { outputDirectory = value; } }
		/// <summary>
		/// Gets the output bundle path combined with the mod name
		/// </summary>
        public string ModOutputDirectory { get { return Path.Combine(outputDirectory, modName); } }
		/// <summary>
		/// Gets the name of the mod
		/// </summary>
        public string ModName { get { return modName; } }
		/// <summary>
		/// Gets the mod author
		/// </summary>
        public string ModAuthor { get { return modAuthor; } set { modAuthor = value; } }
		/// <summary>
		/// Gets the mod description.
		/// </summary>
		/// <value>The mod description.</value>
        public string ModDescription { get { return modDescription; } set { modDescription = value; } }
		/// <summary>
		/// Gets the mod version.
		/// </summary>
		/// <value>The mod version.</value>
        public ModVersion ModVersion { get { return modVersion; } set { modVersion = value; } }
		
		string outputDirectory = "";
		string modName = "";
		string modAuthor = "Unknown Author";
		string modDescription = "";
		/// <summary>
		/// Defaults to 1.0.0 when no version is supplied.
		/// </summary>
		ModVersion modVersion = new ModVersion(1, 0, 0);
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UMod.BuildEngine.BuildOutputInfo"/> class.
		/// </summary>
		/// <param name="outputDirectory">Output directory.</param>
		/// <param name="modName">Mod name.</param>
		public BuildOutputInfo(string outputDirectory, string modName)
		{
			this.outputDirectory = outputDirectory;
			this.modName = modName;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UMod.BuildEngine.BuildOutputInfo"/> class.
		/// </summary>
		/// <param name="outputDirectory">Output directory.</param>
		/// <param name="modName">Mod name.</param>
		/// <param name="modDescription">Mod description.</param>
		/// <param name="modAuthor">Mod author.</param>
		/// <param name="modVersion">Mod version.</param>
		public BuildOutputInfo(string outputDirectory, string modName, string modDescription, string modAuthor, ModVersion modVersion = null)
		{
			this.outputDirectory = outputDirectory;
			this.modName = modName;
			this.modDescription = modDescription;
			this.modAuthor = modAuthor;
			
			// A null version keeps the 1.0.0 default instead of clearing it.
			if(modVersion != null)
				this.modVersion = modVersion;
		}
		
		/// <summary>
		/// Gets the name of the main bundle.
		/// </summary>
		/// <returns>The main bundle name.</returns>
		public string GetMainBundleName()
		{
			// E.g. mod "MyMod" gives "MyMod-UMod_BuildCoreBundle".
			return string.Format("{0}-{1}", ModName, BuildFiles.mainBundleOutputName);
		}
		
		/// <summary>
		/// Gets the name of the resource bundle.
		/// </summary>
		/// <returns>The resource bundle name.</returns>
		public string GetResourcesBundleName()
		{
			// E.g. mod "MyMod" gives "MyMod-UMod_BuildResourcesBundle".
			return string.Format("{0}-{1}", ModName, BuildFiles.resourcesBundleOuputName);
		}
    }
}
