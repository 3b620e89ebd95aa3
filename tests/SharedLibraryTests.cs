/*
 * Tests the shared mod library directly, without a build. It covers ModVersion parsing and
 * ordering, ModIdentifier equality and ModObjectIdentity association. ModInfo and ModResources are
 * round-tripped through the Serialize helper and their reader constructors, and the readers are
 * checked against foreign, truncated or wrong-version data. It also covers how ModRoutine runs
 * enumerators and how ModAsyncOperation reports completion and errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UMod.BuildEngine;
using UMod.Shared;
using UMod.Shared.Assemblies;
using UnityEngine;
using Xunit;

namespace UMod.Tests
{
    public class SharedLibraryTests
    {
        [Fact]
        public void ModVersionParsesFormatsAndCompares()
        {
            // Whitespace around the numbers and dots is accepted, and ToString writes the compact
            // form back.
            ModVersion parsed = ModVersion.Parse(" 2 . 10 .3 ");
            Assert.Equal("2.10.3", parsed.ToString());
            Assert.True(ModVersion.TryParse("1.0.7", out ModVersion tried));
            // Null, empty, two-part and non-numeric strings are rejected by all three entry
            // points, and TryParse sets its out value to null.
            foreach (string bad in new[] { null, "", "1.2", "1.x.3" })
            {
                Assert.Throws<FormatException>(() => ModVersion.Parse(bad));
                Assert.False(ModVersion.TryParse(bad, out tried));
                Assert.Null(tried);
                Assert.False(ModVersion.IsFormattedCorrectly(bad));
            }

            // Comparison goes major, then minor, then patch: 2.0.0 is greater than 1.9.9 even
            // though its lower parts are smaller.
            Assert.Equal(1, new ModVersion(2, 0, 0).CompareTo(new ModVersion(1, 9, 9)));
            Assert.Equal(-1, new ModVersion(1, 2, 9).CompareTo(new ModVersion(1, 3, 0)));
            Assert.Equal(-1, new ModVersion(1, 2, 3).CompareTo(new ModVersion(1, 2, 4)));
            // Any version compares greater than null.
            Assert.Equal(1, parsed.CompareTo(null));

            Assert.Equal("2.2.2", ModVersion<UModBuildEngineVersion>.VersionString);
            Assert.Equal(0, new UModBuildEngineVersion().CompareTo(new ModVersion(2, 2, 2)));
            Assert.False(ModVersion<UModBuildEngineVersion>.IsSameVersionOrLower(new ModVersion(2, 2, 1)));
        }

        [Fact]
        public void ModIdentifiersFromBytesAndStringsCompareByBytes()
        {
            // An identifier built from ASCII bytes equals one built from the same string. It
            // hashes alike, and FriendlyIdentifier returns the text.
            var fromBytes = new ModIdentifier(Encoding.ASCII.GetBytes("AB12cd34"));
            var fromString = new ModIdentifier("AB12cd34");

            Assert.Equal("AB12cd34", fromBytes.FriendlyIdentifier);
            Assert.True(fromBytes == fromString);
            Assert.True(fromBytes != new ModIdentifier("AB12cd35"));
            Assert.Single(new HashSet<ModIdentifier> { fromBytes, fromString });
            Assert.True(new ModIdentifier(new byte[3]) == new ModIdentifier());
        }

        [Fact]
        public void ModObjectIdentityKeepsItsAssociationAndIsFoundByIdentifier()
        {
            var go = new GameObject("Modded");
            try
            {
                var identity = new ModIdentity("Tanks", "1.0.0", new ModIdentifier("TANKS001"));
                ModObjectIdentity associated = ModObjectIdentity.AssociateObject(identity, go);

                Assert.Equal(identity, associated.ModIdentity);
                // Associating an object that is already associated returns the existing identity
                // and keeps the first mod, not the new one.
                Assert.Same(associated, ModObjectIdentity.AssociateObject(new ModIdentity("Other", "2.0.0", new ModIdentifier("OTHER001")), go));
                Assert.Equal("Tanks", associated.ModIdentity.ModName);

                // Lookup by the ObjectIdentity bytes finds the association, and an identifier
                // nobody registered returns null.
                Assert.Same(associated, ModObjectIdentity.FindWithIdentifier(new ModObjectIdentifier((byte[])associated.ObjectIdentity)));
                Assert.Null(ModObjectIdentity.FindWithIdentifier(new ModObjectIdentifier(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x80 })));
                // Across eight generated identifiers, at least one has nonzero upper 32 bits in
                // Hash.
                Assert.Contains(Enumerable.Range(0, 8).Select(i => ModObjectIdentifier.GenerateUnique().Hash >> 32), high => high != 0);
            }
            finally
            {
                // Destroys the GameObject even when an assertion fails, so later tests do not find
                // it.
                UnityEngine.Object.DestroyImmediate(go);
            }
        }

        [Fact]
        public void ModFilesAreWrittenAndReadBackWithEveryBlock()
        {
            // Every optional block is filled in (author, description, game lock, references), so
            // the round trip covers each one.
            var info = new ModInfo("2.2.2", "5.3.0", ModContent.Assets, new ModIdentifier("MODID123"));
            info.ApplyNameInfo("Tanks", "1.4.0");
            info.ModAuthor = "Tester";
            info.ModDescription = "Tracks and turrets";
            var gameLock = ScriptableObject.CreateInstance<ModLockEntry>();
            gameLock.gameName = "Game";
            gameLock.companyName = "Company";
            gameLock.guid = "guid-1";
            info.GameLock = gameLock;
            info.AddReferenceName(new ModNameInfo { ModName = "Base", ModVersion = "1.0.0" });

            ModInfo read;
            using (var reader = new BinaryReader(new MemoryStream(Serialize(info))))
                read = new ModInfo(reader);

            Assert.Equal(new ModIdentifier("MODID123"), read.GetModUniqueIdentifier());
            Assert.Equal(ModContent.Assets, read.GetModContentMask());
            Assert.Equal(new[] { "2.2.2", "5.3.0", "Tanks", "1.4.0", "Tester", "Tracks and turrets" },
                new[] { read.ModCoreVersion, read.ModUnityVersion, read.NameInfo.ModName, read.NameInfo.ModVersion, read.ModAuthor, read.ModDescription });
            // The game lock read back must equal the one that was written.
            Assert.Equal(gameLock, read.GameLock);
            Assert.Equal("Base 1.0.0", string.Join(";", read.ReferenceInfo.Select(r => r.ModName + " " + r.ModVersion)));

            var resources = new ModResources(Encoding.ASCII.GetBytes("MODID123"), "MyMod", new byte[] { 1, 2, 3 }, new byte[] { 4, 5 });
            var entry = new AssemblyEntry(typeof(ModVersion).Assembly, "ModAssemblies.bytes") { AssemblyData = new byte[] { 9, 8, 7 } };
            resources.Assemblies = new AssemblyInfo();
            resources.Assemblies.AddRequirement(entry);
            resources.AssetPathsMeta = new[] { "Assets/MyMod/a.prefab", "Assets/MyMod/b.mat" };
            resources.ScenePathsMeta = new[] { "Assets/MyMod/Level.unity" };

            var readResources = new ModResources();
            using (var reader = new BinaryReader(new MemoryStream(Serialize(resources))))
                readResources.OnModDeserialize(reader);

            // The relative path comes back lower-cased: "MyMod" reads as "mymod".
            Assert.Equal("mymod", readResources.RelativePath);
            Assert.Equal(new byte[] { 1, 2, 3 }, readResources.ModAssetsBytes);
            Assert.Equal(new byte[] { 4, 5 }, readResources.ModScenesBytes);
            Assert.Equal(resources.AssetPathsMeta, readResources.AssetPathsMeta);
            Assert.Equal(resources.ScenePathsMeta, readResources.ScenePathsMeta);
            AssemblyEntry readEntry = readResources.Assemblies.Assemblies.Single();
            // The entry keeps the name of the assembly it was built from and the asset name it was
            // given.
            Assert.Equal("UMod-Shared ModAssemblies.bytes", readEntry.AssemblyName + " " + readEntry.AssetName);
            Assert.Equal(entry.TypeEntries.Select(t => t.TypeNamespace + "." + t.TypeName), readEntry.TypeEntries.Select(t => t.TypeNamespace + "." + t.TypeName));
            Assert.Equal(new byte[] { 9, 8, 7 }, readEntry.AssemblyData);
        }

        [Fact]
        public void ModFileReadersRejectForeignDataAndUnsupportedVersions()
        {
            byte[] text = Encoding.UTF8.GetBytes("This is a plain text file and not a mod at all.");
            // Plain text is rejected by both readers with FormatException.
            Assert.Throws<FormatException>(() => new ModInfo(new BinaryReader(new MemoryStream(text))));
            Assert.Throws<FormatException>(() => new ModResources(new BinaryReader(new MemoryStream(text))));

            byte[] info = Serialize(new ModInfo("2.2.2", "5.3.0", ModContent.Scripts, new ModIdentifier("MODID123")));
            byte[] resources = Serialize(new ModResources(new byte[8], "MyMod", new byte[0]));
            // Dropping the last byte of valid ModInfo data also gives FormatException.
            Assert.Throws<FormatException>(() => new ModInfo(new BinaryReader(new MemoryStream(info, 0, info.Length - 1))));
            // The version int follows the 4 identifier chars and the 8 id bytes.
            BitConverter.GetBytes(3).CopyTo(info, 12);
            BitConverter.GetBytes((int)ModFiles.Version.kDebugging).CopyTo(resources, 12);
            // With the version field overwritten (3 for info, kDebugging for resources), both
            // readers throw NotSupportedException instead.
            Assert.Throws<NotSupportedException>(() => new ModInfo(new BinaryReader(new MemoryStream(info))));
            Assert.Throws<NotSupportedException>(() => new ModResources(new BinaryReader(new MemoryStream(resources))));
        }

        [Fact]
        public void ModRoutinesRunThroughAndRethrowOrRunOnTheRoutineHost()
        {
            int steps = 0;
            // steps increments only after the first yield, so it changes only if the routine is
            // driven past that yield.
            IEnumerator Count() { yield return 1; steps++; }
            IEnumerator Fail() { yield return null; throw new InvalidOperationException("broken"); }
            IEnumerator Outer() { yield return Count(); steps *= 10; }

            // SafeStartSequential runs the routine to its end before returning, so steps reaches
            // 1.
            ModRoutine.SafeStartSequential(Count());
            Assert.Equal(1, steps);
            // An exception thrown inside the routine reaches the caller with its message.
            Assert.Equal("broken", Assert.Throws<InvalidOperationException>(() => ModRoutine.SafeStartSequential(Fail())).Message);

            // SafeStartCoroutine returns a non-null result, and its routine has also finished by
            // the check below: two more runs give 3.
            Assert.NotNull(ModRoutine.SafeStartCoroutine(Count()));
            ModRoutine.SafeStartCoroutine(Count());
            Assert.Equal(3, steps);
            // The nested Count is run through, giving 4, and then Outer multiplies by 10, giving
            // 40.
            ModRoutine.SafeStartSequential(Outer());
            Assert.Equal(40, steps);
            // Exactly one ModRoutine host exists after these calls, on a GameObject named
            // UModAsyncRoutine.
            Assert.Equal("UModAsyncRoutine", Assert.Single(UnityEngine.Object.FindObjectsOfType<ModRoutine>()).gameObject.name);
        }

        [Fact]
        public void ModAsyncOperationRunsUntilCompletedAndErrorsAreDone()
        {
            var operation = new ModAsyncOperation { Progress = 1.5f };
            // A progress of 1.5 reads as 100 percent, not 150.
            Assert.Equal(100, operation.ProgressPercentage);
            // MoveNext stays true until MarkAsCompleted, then turns false.
            Assert.True(operation.MoveNext());
            operation.MarkAsCompleted(true, "data");
            Assert.False(operation.MoveNext());
            Assert.True(operation.IsSuccessful);

            // Error with a null message is done and unsuccessful, has progress 1, shows "Unknown
            // Error" and keeps the user data 7.
            ModAsyncOperation<string> error = ModAsyncOperation<string>.Error(null, 7);
            Assert.Equal(new object[] { true, false, 1f, "Unknown Error", 7 },
                new object[] { error.IsDone, error.IsSuccessful, error.Progress, error.Status, error.UserData });
            Assert.False(error.MoveNext());
            Assert.Equal("Not found", ModAsyncOperation.Error("Not found").Status);
        }

        /// <summary>
        /// ToArray still works after disposing the writer closes the MemoryStream, and disposing
        /// first ensures the written bytes are flushed into it.
        /// </summary>
        static byte[] Serialize(IModSerialize value)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
                value.OnModSerialize(writer);
            return stream.ToArray();
        }
    }
}
