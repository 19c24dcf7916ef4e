using System.Runtime.Serialization.Formatters.Binary;

namespace Elneto.Utilities
{
	/// <summary>
	/// Base interface for binary serializing items
	/// </summary>
	public interface IBinarySerializer
	{
		/// <summary>
		/// Returns false on failure and reports the reason through errorMessage.
		/// </summary>
		bool BinarySerialize(string fileName, ref string errorMessage);
		bool BinaryDeSerialize(string fileName, ref string errorMessage);
	}
}
