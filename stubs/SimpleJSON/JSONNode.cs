// Stand-in for the outside SimpleJSON library's base: the members JSONArray overrides and calls.
// A node holds nothing by itself; JSONLazyCreator is the placeholder returned for a slot that
// is not there.
using System.Collections.Generic;

namespace SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1
	}

	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual JSONNode Remove(int aIndex) { return null; }
		public virtual JSONNode Remove(JSONNode aNode) { return aNode; }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public override string ToString() { return "JSONNode"; }
		public virtual string ToString(string aPrefix) { return ToString(); }
		public virtual void Serialize(System.IO.BinaryWriter aWriter) { }
	}

	public class JSONLazyCreator : JSONNode
	{
		public JSONLazyCreator(JSONNode aNode) { }

		public override string ToString() { return ""; }
		public override string ToString(string aPrefix) { return ""; }
	}
}
