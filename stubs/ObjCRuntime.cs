// Stands in for ObjCRuntime: the argument semantics of the binding attributes.
namespace ObjCRuntime
{
	public enum ArgumentSemantic
	{
		None = -1,
		Assign = 0,
		Copy = 1,
		Retain = 2,
		Weak = 3,
		Strong = Retain,
		UnsafeUnretained = Assign,
	}
}
