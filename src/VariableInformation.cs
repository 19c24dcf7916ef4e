namespace Elneto.Utilities
{
	/// <summary>
	/// Delegate used by the CheckForValidVariableDelegate methods. Used to determine if a value is valid
	/// </summary>
	/// <param name="varInfo">Value to check</param>
	/// <returns>True if value is valid; false if not</returns>
	public delegate bool CheckForValidVariableDelegate(System.Object varInfo);
}
