/*
 * Attribute classes that mark fields, properties and types with serialization settings: members to
 * skip, when to skip them, non-public members to include, and an alternate JSON name. Each
 * attribute only carries these settings, keeping its constructor arguments in read-only
 * properties.
 */
using System;
using System.Collections.Generic;

namespace LitJson
{
    /// <summary>
    /// Exclude this Field
    /// From Serialization or Deserialization or Both
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Field |
        AttributeTargets.Property)] 
    public class JsonIgnore : Attribute
    {
        /// <summary>
        /// With no argument the ignore covers both directions, because the two flags are OR'd into
        /// the value 3.
        /// </summary>
        public JsonIgnore() : this(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)
        {
        }

        public JsonIgnore(JsonIgnoreWhen usage)
        {
            Usage = usage;
        }

        public JsonIgnoreWhen Usage { get; private set; }
    }

    /// <summary>
    /// When a JsonIgnore applies
    /// </summary>
    [Flags]
    public enum JsonIgnoreWhen
    {
        /// <summary>
        /// The values are distinct bits, so Serializing | Deserializing can be combined in one
        /// Usage.
        /// </summary>
        Serializing = 1,
        Deserializing = 2
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class JsonIgnoreMember : Attribute
    {
        /// <summary>
        /// The cast sends the params array to the collection constructor, since an array implements
        /// ICollection&lt;string&gt;.
        /// </summary>
        public JsonIgnoreMember(params string[] members) : this((ICollection<string>) members)
        {
        }

        public JsonIgnoreMember(ICollection<string> members)
        {
            // Copying into a HashSet drops duplicate names, and a null collection makes the
            // HashSet constructor throw.
            Members = new HashSet<string>(members);
        }

        public HashSet<string> Members { get; private set; }
    }

    /// <summary>
    /// Include NonPublic Fields and Properties
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonInclude : Attribute
    {
    }

    /// <summary>
    /// Replaces Variable name used in Serialization or
    /// In Deserialization
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonAlias : Attribute
    {
        public JsonAlias(string aliasName, bool acceptOriginalName = false)
        {
            Alias = aliasName;
            AcceptOriginal = acceptOriginalName;
        }

        public string Alias { get; private set; }
        public bool AcceptOriginal { get; private set; }
    }
}
