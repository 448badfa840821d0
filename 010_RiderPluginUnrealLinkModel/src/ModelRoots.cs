using JetBrains.Rd;
using JetBrains.Rider.Model;

namespace RiderPlugin.UnrealLink.Model.FrontendBackend
{
	/// <summary>
	/// Root of the front end/backend models: registers the link response subtypes, so a response
	/// array is read with each element's own type.
	/// </summary>
	public static class IdeRoot
	{
		public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
		{
			serializers.Register(LinkResponseBlueprint.Read, LinkResponseBlueprint.Write);
			serializers.Register(LinkResponseFilePath.Read, LinkResponseFilePath.Write);
			serializers.Register(LinkResponseUnresolved.Read, LinkResponseUnresolved.Write);
			serializers.Register(ILinkResponse_Unknown.Read, ILinkResponse_Unknown.Write);
		}
	}

	public static class SolutionRdRiderModelEx
	{
		/// <summary>The model is an extension of the IDE's solution, created once on each end.</summary>
		public static RdRiderModel GetRdRiderModel(this Solution solution) =>
			solution.GetOrCreateExtension("rdRiderModel", () => new RdRiderModel());
	}
}

namespace RiderPlugin.UnrealLink.Model.BackendUnreal
{
	/// <summary>
	/// Root of the backend/editor models. They exchange plain values only, so there is nothing to
	/// register for polymorphic reading.
	/// </summary>
	public static class RdEditorRoot
	{
		public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
		{
		}
	}
}
