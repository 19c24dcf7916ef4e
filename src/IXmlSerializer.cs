namespace Elneto.Utilities
{
	/// <summary>
	/// Base interface for XML serializing items
	/// </summary>
	public interface IXmlSerializer
	{
		/// <summary>
		/// Returns false on failure and sets errorMessage.
		/// </summary>
		bool XmlSerialize(string fileName, ref string errorMessage);
		bool XmlDeSerialize(string fileName, ref string errorMessage);
	}
}
