namespace Vanara.InteropServices
{
	/// <summary>Flags that indicate the nature of a corresponding %Get/Set method calls.</summary>
	[System.Flags]
	public enum CorrespondingAction
	{
		/// <summary>Nothing</summary>
		None = 0x0000,

		/// <summary>This method implements the <c>Get</c> functionality of a <c>Get/Set</c> pair.</summary>
		Get = 0x0001,

		/// <summary>This method implements the <c>Set</c> functionality of a <c>Get/Set</c> pair.</summary>
		Set = 0x0002,

		/// <summary>This method implements both <c>Get</c> and <c>Set</c> functionality in one method.</summary>
		GetSet = Get | Set,

		/// <summary>
		/// Has its own bit, so it can be combined with Get, Set or GetSet; GetSet (0x0003) never
		/// includes it.
		/// </summary>
		Exception = 0x0004,
	}
	
}
