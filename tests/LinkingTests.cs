/*
 * Checks that a mod build replaces each script on prefabs and scene objects with a LinkBehaviour,
 * and that loading puts the original scripts back with their serialized data. The helpers build a
 * prefab and a saved level, with active and inactive objects that each carry a fully filled Enemy.
 * The tests then run project.Build and inspect what is left in memory or reopened from disk.
 * WhileLoading acts as the host during load: it sets play mode and installs
 * TypeReference.onLinkRequest so that each link re-adds its script to its own target, and it
 * clears that static hook afterwards. AssertHolds checks the exact values that AddEnemy derived
 * from a health number, so each round trip is verified field by field.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UMod.BuildEngine;
using UMod.Shared;
using UMod.Shared.Linker;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace UMod.Tests
{
    /// <summary>
    /// Angry is set on every Enemy, so a value other than the enum default has to survive the round
    /// trip.
    /// </summary>
    public enum Mood { Calm, Angry }

    /// <summary>
    /// Covers each kind of field the links must carry: int, float, string, enum, array, list, a
    /// private [SerializeField] object reference, and an internal field that Unity does not
    /// serialize.
    /// </summary>
    public class Enemy : MonoBehaviour
    {
        public int health;
        public float speed;
        public string title;
        public Mood mood;
        public int[] path;
        public List<string> loot;
        /// <summary>
        /// Private but marked [SerializeField], so the link must carry it. AssertHolds uses
        /// Assert.Same, so the relinked script must point at the very same Material instance.
        /// </summary>
        [SerializeField] private Material skin;
        /// <summary>
        /// Not serialized by Unity. AddEnemy sets it to a nonzero value and AssertHolds expects 0
        /// afterwards, which shows that only serialized state is carried across.
        /// </summary>
        internal int scratch;

        public Material Skin { get { return skin; } set { skin = value; } }
    }

    /// <summary>
    /// Keeps its serialized field private in a base class. The Knight test checks that relinking
    /// restores fields that are declared above the concrete type.
    /// </summary>
    public class EnemyBase : MonoBehaviour
    {
        [SerializeField] private int armor;

        public int Armor { get { return armor; } set { armor = value; } }
    }

    public class Knight : EnemyBase { }

    public class LinkingTests
    {
        /// <summary>
        /// The host's part at load: play mode, each linked script added back where it was.
        /// </summary>
        internal static void WhileLoading(System.Action load)
        {
            // The load callback runs as it would in play mode.
            Application.isPlaying = true;
            // Adds a component of the recorded type to reference.Target, so the restored script
            // lands on the same object that held the LinkBehaviour.
            TypeReference.onLinkRequest = (identity, reference) => reference.Target.AddComponent(reference.ReferenceType);
            // The finally block clears the static hook even if load throws, so the handler does
            // not leak into later tests.
            try { load(); }
            finally { TypeReference.onLinkRequest = null; }
        }

        /// <summary>
        /// Every value comes from health. For example, health 3 gives speed 3.5, title "enemy 3",
        /// path {3,0,2} and loot {"gold","gem 3"}. Giving each object a different health lets a
        /// test tell whose data came back.
        /// </summary>
        static Enemy AddEnemy(GameObject go, int health, Material skin)
        {
            var enemy = go.AddComponent<Enemy>();
            enemy.health = health;
            enemy.speed = health + 0.5f;
            enemy.title = "enemy " + health;
            enemy.mood = Mood.Angry;
            enemy.path = new[] { health, 0, 2 };
            enemy.loot = new List<string> { "gold", "gem " + health };
            enemy.Skin = skin;
            enemy.scratch = health;
            return enemy;
        }

        /// <summary>
        /// Mirrors AddEnemy exactly, except that scratch must read 0 because Unity does not
        /// serialize it.
        /// </summary>
        static void AssertHolds(Enemy enemy, int health, Material skin)
        {
            Assert.NotNull(enemy);
            Assert.Equal(health, enemy.health);
            Assert.Equal(health + 0.5f, enemy.speed);
            Assert.Equal("enemy " + health, enemy.title);
            Assert.Equal(Mood.Angry, enemy.mood);
            Assert.Equal(new[] { health, 0, 2 }, enemy.path);
            Assert.Equal(new List<string> { "gold", "gem " + health }, enemy.loot);
            Assert.Same(skin, enemy.Skin);
            Assert.Equal(0, enemy.scratch);
        }

        /// <summary>
        /// Builds a prefab under Assets/MyMod: an active root with health 3 and an inactive child
        /// "Eye" with health 4. It returns the in-memory root, which the build modifies in place.
        /// </summary>
        static GameObject CreatePrefab(Material skin)
        {
            var root = new GameObject();
            var eye = new GameObject("Eye");
            eye.transform.parent = root.transform;
            // With an inactive child, the tests must pass includeInactive true to find its links.
            eye.SetActive(false);
            AddEnemy(root, 3, skin);
            AddEnemy(eye, 4, skin);
            AssetDatabase.CreateAsset(root, "Assets/MyMod/Enemy.prefab");
            return root;
        }

        /// <summary>
        /// Saves a level with an active "Boss" (health 5) and an inactive child "Hidden" (health 6)
        /// into the mod folder. It then saves and leaves open an empty Start scene outside the mod,
        /// so the build begins with a non-mod scene active.
        /// </summary>
        static void SaveLevelAndReopenStart(Material skin)
        {
            EditorSceneManager.NewScene(NewSceneSetup.DefaultGameObjects);
            var boss = new GameObject("Boss");
            var hidden = new GameObject("Hidden");
            hidden.transform.parent = boss.transform;
            hidden.SetActive(false);
            AddEnemy(boss, 5, skin);
            AddEnemy(hidden, 6, skin);
            EditorSceneManager.SaveScene(SceneManager.GetActiveScene(), "Assets/MyMod/Level.unity");
            EditorSceneManager.NewScene(NewSceneSetup.DefaultGameObjects);
            EditorSceneManager.SaveScene(SceneManager.GetActiveScene(), "Assets/Start.unity");
        }

        [Fact]
        public void BuildLinksPrefabScriptsIntoLinkBehaviours()
        {
            using (var project = new TestProject())
            {
                var skin = new Material();
                GameObject prefab = CreatePrefab(skin);

                Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);

                // Once the build has run, the prefab holds no Enemy at all, only one LinkBehaviour
                // per former script. Unity lists the root before the child, so links[0] holds
                // health 3 and links[1] holds health 4.
                Assert.Empty(prefab.GetComponentsInChildren<Enemy>(true));
                LinkBehaviour[] links = prefab.GetComponentsInChildren<LinkBehaviour>(true);
                Assert.Equal(2, links.Length);
                // The build records exactly one generated .asset path under umod-compiled, and no
                // such file is left on disk.
                string generated = Assert.Single(project.ReadResources().AssetPathsMeta, p => p.StartsWith("Assets/MyMod/umod-compiled/"));
                Assert.EndsWith(".asset", generated);
                Assert.False(File.Exists(generated));

                // Each deserialized script goes onto a fresh GameObject instead, so the prefab's
                // own components are left untouched while the data is checked.
                TypeReference.onLinkRequest = (identity, reference) => new GameObject().AddComponent(reference.ReferenceType);
                try
                {
                    AssertHolds(links[0].Deserialize() as Enemy, 3, skin);
                    AssertHolds(links[1].Deserialize() as Enemy, 4, skin);
                }
                finally { TypeReference.onLinkRequest = null; }
                // IsMonoBehaviour is true for a MonoBehaviour subclass and false for a plain asset
                // type such as Material.
                Assert.True(new TypeReference(typeof(Enemy)).IsMonoBehaviour);
                Assert.False(new TypeReference(typeof(Material)).IsMonoBehaviour);
            }
        }

        [Fact]
        public void BuildLinksSceneScriptsAndAnchorsTheRoots()
        {
            using (var project = new TestProject())
            {
                SaveLevelAndReopenStart(new Material());

                Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);

                // The build must restore the scene that was active before it, and it records only
                // the mod's level in ScenePathsMeta.
                Assert.Equal("Assets/Start.unity", SceneManager.GetActiveScene().path);
                Assert.Equal(new[] { "Assets/MyMod/Level.unity" }, project.ReadResources().ScenePathsMeta);
                Assert.True(project.ReadInfo().GetModContentMask().HasFlag(ModContent.Scenes));

                GameObject[] roots = EditorSceneManager.OpenScene("Assets/MyMod/Level.unity").GetRootGameObjects();
                GameObject boss = roots.Single(r => r.name == "Boss");
                Assert.Empty(boss.GetComponentsInChildren<Enemy>(true));
                Assert.Equal(2, boss.GetComponentsInChildren<LinkBehaviour>(true).Length);
                // In the built level Boss is inactive, and exactly one root carries the LinkAnchor
                // that relinks the scene at load.
                Assert.False(boss.activeSelf);
                Assert.Single(roots, r => r.GetComponent<LinkAnchor>() != null);
            }
        }

        [Fact]
        public void LoadRelinksAnchoredScenesAndPrefabs()
        {
            using (var project = new TestProject())
            {
                var skin = new Material();
                GameObject prefab = CreatePrefab(skin);
                SaveLevelAndReopenStart(skin);
                Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);

                GameObject[] roots = EditorSceneManager.OpenScene("Assets/MyMod/Level.unity").GetRootGameObjects();
                WhileLoading(() =>
                {
                    // Awake on the single anchor is called by hand to relink the scene. The prefab
                    // is not covered by the anchor, so it is relinked on its own.
                    roots.Select(r => r.GetComponent<LinkAnchor>()).Single(anchor => anchor != null).Awake();
                    ModLinker.RelinkModObject(prefab);
                });
                GameObject boss = roots.Single(r => r.name == "Boss");
                // Hidden is Boss's only child.
                GameObject hidden = boss.transform.Cast<Transform>().Single().gameObject;
                // Boss was deactivated by the build, and loading makes it active again.
                Assert.True(boss.activeSelf);
                AssertHolds(boss.GetComponent<Enemy>(), 5, skin);
                AssertHolds(hidden.GetComponent<Enemy>(), 6, skin);
                AssertHolds(prefab.GetComponent<Enemy>(), 3, skin);
                AssertHolds(prefab.transform.Cast<Transform>().Single().GetComponent<Enemy>(), 4, skin);
            }
        }

        [Fact]
        public void LoadRelinksInactiveSceneRootsAndBuildAnchorsOnlyLinkedRoots()
        {
            using (var project = new TestProject())
            {
                var skin = new Material();
                EditorSceneManager.NewScene(NewSceneSetup.DefaultGameObjects);
                var vault = new GameObject("Vault");
                AddEnemy(vault, 7, skin);
                vault.SetActive(false);
                EditorSceneManager.SaveScene(SceneManager.GetActiveScene(), "Assets/MyMod/Level.unity");
                Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);

                GameObject[] roots = EditorSceneManager.OpenScene("Assets/MyMod/Level.unity").GetRootGameObjects();
                // The default camera carries no script, so the build leaves it active.
                Assert.True(roots.Single(r => r.name == "Main Camera").activeSelf);
                // Vault was inactive before the build. After the anchor relinks it, Vault still
                // gets its Enemy back but stays inactive, so load does not activate roots that the
                // user had left inactive.
                WhileLoading(() => roots.Select(r => r.GetComponent<LinkAnchor>()).Single(anchor => anchor != null).Awake());
                vault = roots.Single(r => r.name == "Vault");
                AssertHolds(vault.GetComponent<Enemy>(), 7, skin);
                Assert.False(vault.activeSelf);
            }
        }

        [Fact]
        public void RelinkRestoresPrivateSerializedFieldsOfBaseClasses()
        {
            using (var project = new TestProject())
            {
                var prefab = new GameObject();
                // Armor is stored in EnemyBase's private field, so the check below only passes if
                // relinking restores base-class fields.
                prefab.AddComponent<Knight>().Armor = 9;
                AssetDatabase.CreateAsset(prefab, "Assets/MyMod/Knight.prefab");
                Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);

                WhileLoading(() => ModLinker.RelinkModObject(prefab));
                Assert.Equal(9, prefab.GetComponent<Knight>().Armor);
            }
        }
    }
}
