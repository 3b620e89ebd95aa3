/*
 * Holds the six host services that mod scripts reach through properties such as ModAssets. Each
 * field stays null until the full constructor or a direct assignment sets it. bridgeFieldName is
 * the string "context", which matches the field name used in ModScript and ModScriptBehaviour.
 */
namespace UMod.Interface.Runtime
{
	internal sealed class HostContext
	{
		public static readonly string bridgeFieldName = "context";

		public IModHost host = null;
		public IModAssets assets = null;
		public IModScenes scenes = null;
		public IModSecurity security = null;
		public IModPersistentData persistentData = null;
		public IModDebug debug = null;

		public HostContext()
		{
		}

		public HostContext(IModHost host, IModAssets assets, IModScenes scenes, IModSecurity security, IModPersistentData persistentData, IModDebug debug)
		{
			this.host = host;
			this.assets = assets;
			this.scenes = scenes;
			this.security = security;
			this.persistentData = persistentData;
			this.debug = debug;
		}
	}
}
