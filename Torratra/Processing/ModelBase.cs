using Newtonsoft.Json;

namespace Torratra.Processing
{
	/// <summary>
	/// A matrix of the PCA model in the JSON file layout (X reference, loadings, scores, eigenvalues); the layout
	/// gives it no fields of its own.
	/// </summary>
	[JsonObject(MemberSerialization = MemberSerialization.OptOut)]
	public class ModelBase
	{
	}
}
