// Stand-in for the RSG namespace (RSG.Promise library): imported by one file and never used, so only the namespace exists.
namespace RSG
{
	internal static class Placeholder { }
}
