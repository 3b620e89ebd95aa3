using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace UMod.Shared.Linker
{
    /// <summary>
    /// A LinkMember for a class or struct value, storing one child link for each field that can be
    /// serialized.
    /// </summary>
    [Serializable]
    internal sealed class LinkInstance : LinkMember
    {
        // Store the Type Reference - This is used to determine the root type for serialization.
        [SerializeField]
        private TypeReference reference = null;

        // Serialized links for each member of the instance
        [SerializeField]
        private List<LinkInstanceMember> instanceMembers = new List<LinkInstanceMember>();

        // Members
        public override IEnumerable<LinkMember> Members
        {
            get
            {
                foreach (var instanceMember in instanceMembers)
                {
                    // memberLink may be null, and DeepUpdateLinkBehaviourOwner skips such entries.
                    yield return instanceMember.memberLink;
                }
            }
        }

        // Serialize an Instance
        public override void Serialize(Type type, object instance)
        {
            // Get the Type Reference Passed
            reference = new TypeReference(type);

            // Fields are read from the declared type passed in. Fields that only exist on a
            // runtime subtype are not captured.
            var members = Reflect(type);
            foreach (var member in members)
            {
                object value = member.GetValue(instance);
                // Null fields are not stored, so on restore that field keeps whatever the new
                // instance already holds.
                if (value == null)
                    continue;

                // The handler is picked by the runtime type of the value, which can be narrower
                // than FieldType. It may also be null, and then the next line throws.
                LinkMember memberHandler = ModLinker.CreateLinkHandler(behaviour, value.GetType());
                // Entries are appended, so calling Serialize twice on one instance duplicates the
                // members.
                memberHandler.Serialize(member.FieldType, value);
                instanceMembers.Add(new LinkInstanceMember()
                {
                    memberName = member.Name,
                    memberLink = memberHandler
                });
            }
        }

        // Deserialize into an Instance
        public override object Deserialize(Type type)
        {
            // The instance comes from the onLinkRequest callback, not from Activator. With no
            // subscriber, or no match, the result is null.
            object localInstance = reference.RequestLinkInstance(behaviour.Identity, behaviour.gameObject);
            if (localInstance == null)
                return null;

            // Set all Objects
            var members = Reflect(localInstance.GetType());
            foreach (FieldInfo member in members)
            {
                foreach(var instanceMember in instanceMembers)
                {
                    if (instanceMember.memberName != member.Name)
                        continue;

                    object value = instanceMember.memberLink.Deserialize(member.FieldType);
                    if (value == null)
                    {
                        // A null result is written explicitly and overwrites any default the
                        // instance had. For value-type fields, SetValue with null sets the field
                        // to its default.
                        member.SetValue(localInstance, null);
                        continue;
                    }

                    // SetValue throws ArgumentException when the restored value's type does not
                    // fit the field.
                    member.SetValue(localInstance, value);
                }             
            }
            return localInstance;
        }

        // Override Convert Script To String For Debugging
        public override string ToString()
        {
            string name = "null";
            if (reference != null)
                name = reference.ToString();
            return string.Format("{0}({1})", GetType().Name, name);
        }

        // Reflects the Specified Type to get its fields and handles if they are valid.
        private IEnumerable<FieldInfo> Reflect(Type type)
        {
            // GC Safe Reflections
            // Base types are walked too, since GetFields leaves out their private fields.
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                fields.AddRange(t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));
            FieldInfo[] finalFields = fields.ToArray();
            for (int i = 0; i < finalFields.Length; i++)
            {
                FieldInfo field = finalFields[i];
                // Public and protected fields are always included. Private and internal fields
                // need [SerializeField], which mirrors Unity's own rule.
                if (field.IsPrivate || field.IsAssembly)
                {
                    // Short Circuit Private Fields With No SerializeAttribute
                    if (!CheckFieldIsSerializable(field))
                        continue;
                }
                yield return field;
            };
        }

        // Determine if the specified type is valid for serialization within the current context
        private bool CheckFieldIsSerializable(FieldInfo info)
        {
            // inherit is true, but fields ignore inheritance when reading attributes, so this only
            // checks the field itself.
            object[] attributes = info.GetCustomAttributes(typeof(SerializeField), true);
            if (attributes.Length > 0)
                return true;
            return false;
        }
    }
}
