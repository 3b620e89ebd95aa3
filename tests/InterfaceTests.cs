/*
 * Covers the mod-side scripting interface: scripts and behaviours reading host services, material
 * and prefab nodes linking assets, and prefab references that ask the mod assets by name. Fake
 * stands in for any service interface and records each call as text. FillContext plays the host's
 * part: it builds the internal HostContext from services given in constructor order and stores it
 * in the script's bridge field.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using UMod.BuildEngine;
using UMod.Interface;
using UMod.Shared.Linker;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace UMod.Tests
{
    public class InterfaceTests
    {
        sealed class Script : ModScript { }
        sealed class Behaviour : ModScriptBehaviour { }

        /// <summary>
        /// Any host service interface; each call is recorded and answered by the given function.
        /// </summary>
        sealed class Fake : RealProxy
        {
            /// <summary>
            /// Each entry is the method name followed by its arguments' text in parentheses, such
            /// as Load(Crate).
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            readonly Func<IMethodCallMessage, object> answer;

            public Fake(Type type, Func<IMethodCallMessage, object> answer = null) : base(type) { this.answer = answer; }

            public static T Of<T>() { return (T)new Fake(typeof(T)).GetTransparentProxy(); }

            /// <summary>
            /// Answers each call with the answer function's result, or null when there is none, and
            /// returns no out arguments.
            /// </summary>
            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                Calls.Add(call.MethodName + "(" + string.Join(", ", call.Args) + ")");
                return new ReturnMessage(answer?.Invoke(call), null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// What the host does: builds a HostContext and stores it in the script's bridge field.
        /// </summary>
        static void FillContext(object script, params object[] services)
        {
            Type contextType = typeof(ModScript).Assembly.GetType("UMod.Interface.Runtime.HostContext");
            // The field name comes from HostContext's static bridgeFieldName field. The services
            // become its constructor arguments, so their order must match that constructor.
            string fieldName = (string)contextType.GetField("bridgeFieldName").GetValue(null);
            script.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(script, Activator.CreateInstance(contextType, services));
        }

        [Fact]
        public void ModScriptsExposeTheContextTheHostFillsIn()
        {
            // Six fakes in host, assets, scenes, security, persistent data, debug order, which is
            // the order each property is read back below.
            var services = new object[] { Fake.Of<IModHost>(), Fake.Of<IModAssets>(), Fake.Of<IModScenes>(),
                Fake.Of<IModSecurity>(), Fake.Of<IModPersistentData>(), Fake.Of<IModDebug>() };
            var script = new Script();
            var behaviour = new GameObject("Mod").AddComponent<Behaviour>();

            FillContext(script, services);
            FillContext(behaviour, services);

            Assert.Equal(services, new object[] { script.ModHost, script.ModAssets, script.ModScenes, script.ModSecurity, script.ModPersistentData, script.ModDebug });
            Assert.Equal(services, new object[] { behaviour.ModHost, behaviour.ModAssets, behaviour.ModScenes, behaviour.ModSecurity, behaviour.ModPersistentData, behaviour.ModDebug });
            UnityEngine.Object.DestroyImmediate(behaviour.gameObject);
        }

        [Fact]
        public void MaterialNodeIsLinkedOnlyInPlayMode()
        {
            var material = new Material();
            var links = new List<string>();
            Action<CommonNode<Material>, string> link = (node, name) => { links.Add(name); node.OnLinkAsset(material); };
            var template = new GameObject("Wall");
            template.AddComponent<Renderer>();
            template.AddComponent<MaterialNode>().nodeLink = "Brick";
            CommonNode<Material>.onNodeCreated += link;
            try
            {
                // Instantiating the template outside play mode raises no node event.
                GameObject editorCopy = UnityEngine.Object.Instantiate(template, new Vector3(), Quaternion.identity);
                Assert.Empty(links);

                Application.isPlaying = true;
                // In play mode the copy's MaterialNode raises onNodeCreated with its nodeLink. The
                // handler links the material, which ends up on the Renderer, and the node
                // component is removed.
                GameObject wall = UnityEngine.Object.Instantiate(template, new Vector3(), Quaternion.identity);

                Assert.Equal(new[] { "Brick" }, links);
                Assert.Same(material, wall.GetComponent<Renderer>().material);
                Assert.Null(wall.GetComponent<MaterialNode>());
                UnityEngine.Object.DestroyImmediate(wall);
                UnityEngine.Object.DestroyImmediate(editorCopy);
            }
            finally
            {
                CommonNode<Material>.onNodeCreated -= link;
                // isPlaying and the event are static, so both are restored whatever the outcome.
                Application.isPlaying = false;
                UnityEngine.Object.DestroyImmediate(template);
            }
        }

        [Fact]
        public void PrefabNodeIsReplacedByAnInstanceOfThePrefab()
        {
            var prefab = new GameObject("Crate");
            var node = new GameObject("Node").AddComponent<PrefabNode>();
            node.transform.position = new Vector3(1, 2, 3);
            node.transform.rotation = new Quaternion(0, 1, 0, 0);

            // Linking the prefab spawns a clone at the node's position and rotation and destroys
            // the node's object.
            node.OnLinkAsset(prefab);

            GameObject crate = Assert.Single(UnityEngine.Object.FindObjectsOfType<GameObject>(), go => go.name == "Crate(Clone)");
            Assert.Equal(new Vector3(1, 2, 3), crate.transform.position);
            Assert.Equal(new Quaternion(0, 1, 0, 0), crate.transform.rotation);
            // Compared with == because a destroyed Unity object equals null through the overloaded
            // operator even while the reference is still set.
            Assert.True(node.gameObject == null);
            UnityEngine.Object.DestroyImmediate(crate);
            UnityEngine.Object.DestroyImmediate(prefab);
        }

        [Fact]
        public void PrefabReferenceAsksTheModAssetsByThePrefabsName()
        {
            var loaded = new GameObject("Loaded");
            var assets = new Fake(typeof(IModAssets), call => loaded);
            var editorPrefab = new GameObject("Crate");
            var reference = new GameObject("Spawner").AddComponent<PrefabGoReference>();
            typeof(PrefabReference<GameObject>).GetField("prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(reference, editorPrefab);
            // OnValidate is invoked by hand, as the editor would. The name Crate, asked for after
            // the editor prefab is destroyed, must be kept from before.
            typeof(PrefabReference<GameObject>).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reference, null);
            FillContext(reference, null, assets.GetTransparentProxy(), null, null, null, null);

            // While the editor prefab exists, it is returned without asking the assets.
            Assert.Same(editorPrefab, reference.Prefab);
            UnityEngine.Object.DestroyImmediate(editorPrefab);
            // Once it is destroyed, the first read loads Crate and the second reuses it, since
            // only one Load appears in the calls.
            Assert.Same(loaded, reference.Prefab);
            Assert.Same(loaded, reference.Prefab);
            // Instantiate goes to the assets by name each time; the positioned overload passes
            // position and rotation as well.
            Assert.Same(loaded, reference.Instantiate());
            reference.Instantiate(new Vector3(4, 5, 6), Quaternion.identity);

            Assert.Equal(new[] { "Load(Crate)", "Instantiate(Crate)", "Instantiate(Crate, (4.0, 5.0, 6.0), (0.0, 0.0, 0.0, 1.0))" }, assets.Calls);
            UnityEngine.Object.DestroyImmediate(reference.gameObject);
            UnityEngine.Object.DestroyImmediate(loaded);
        }

        [Fact]
        public void BuiltPrefabReferenceAsksTheModAssetsByThePrefabsName()
        {
            using (var project = new TestProject())
            {
                var crate = new GameObject("Crate");
                AssetDatabase.CreateAsset(crate, "Assets/MyMod/Crate.prefab");
                var spawner = new GameObject("Spawner");
                var reference = spawner.AddComponent<PrefabGoReference>();
                typeof(PrefabReference<GameObject>).GetField("prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(reference, crate);
                typeof(PrefabReference<GameObject>).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reference, null);
                AssetDatabase.CreateAsset(spawner, "Assets/MyMod/Spawner.prefab");
                Assert.Equal(BuildEndStatus.Success, project.Build().Args.ErrorStatus);

                var assets = new Fake(typeof(IModAssets));
                // After a successful build, the spawner is relinked inside
                // LinkingTests.WhileLoading and its component is fetched again from the object.
                LinkingTests.WhileLoading(() => ModLinker.RelinkModObject(spawner));
                reference = spawner.GetComponent<PrefabGoReference>();
                FillContext(reference, null, assets.GetTransparentProxy(), null, null, null, null);
                // The relinked reference still holds the live crate, so Prefab returns it with no
                // Load, while Instantiate still asks the assets by name.
                Assert.Same(crate, reference.Prefab);
                reference.Instantiate();
                Assert.Equal(new[] { "Instantiate(Crate)" }, assets.Calls);
            }
        }
    }
}
