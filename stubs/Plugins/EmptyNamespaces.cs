// Stand-in for plug-in namespaces that the game only names in using-directives (nothing in them is used).
// C# has no empty namespaces, so each holds one internal placeholder type that only makes the namespace exist.
namespace TELRINIA.Towerfall.Steering
{
	internal static class NamespaceMarker { }
}

namespace VacuumShaders
{
	internal static class NamespaceMarker { }
}

namespace VacuumShaders.MeshMaterializer
{
	internal static class NamespaceMarker { }
}

namespace Misc
{
	internal static class NamespaceMarker { }
}

namespace DentedPixel.LTExamples
{
	internal static class NamespaceMarker { }
}
