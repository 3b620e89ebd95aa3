/*
 * ModVersion subtype whose major, minor and revision numbers are all fixed at -1.
 */
namespace UMod.Shared
{
	internal sealed class ModExportVersion : ModVersion<ModExportVersion>
	{
		public override int MajorVersion
		{
			get
			{
				return -1;
			}
		}

		public override int MinorVersion
		{
			get
			{
				return -1;
			}
		}

		public override int RevisionVersion
		{
			get
			{
				return -1;
			}
		}
	}
}
