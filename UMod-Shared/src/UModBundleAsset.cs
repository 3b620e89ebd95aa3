/*
 * ScriptableObject that collects project-relative asset paths, turning backslashes into forward
 * slashes and dropping empty and repeated entries, so Assets\a.png and Assets/a.png are stored
 * only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UMod.Shared
{
	[Serializable]
	internal sealed class UModBundleAsset : ScriptableObject
	{
		public const string assetName = "umod-generated-asset.asset";

		[SerializeField]
		private List<string> projectRelativeAssetsPaths = new List<string>();

		public UModBundleAsset() { }

		public void AddAssetPath(string assetPath)
		{
			if (string.IsNullOrEmpty(assetPath))
				return;

			assetPath = assetPath.Replace('\\', '/');

			if (!projectRelativeAssetsPaths.Contains(assetPath))
				projectRelativeAssetsPaths.Add(assetPath);
		}

		public string[] GetAssetNames()
		{
			return projectRelativeAssetsPaths.ToArray();
		}
	}
}
