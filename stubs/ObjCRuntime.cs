// Stands in for ObjCRuntime: the argument semantics of the binding attributes.
namespace ObjCRuntime
{
	public enum ArgumentSemantic
	{
		Retain = 2,
	}
}
