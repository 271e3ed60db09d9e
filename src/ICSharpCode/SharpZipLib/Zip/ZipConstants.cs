namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// This enumeration defines compression methods supported by the SharpZipLibrary.
	/// </summary>
	public enum CompressionMethod
	{
		/// <summary>
		/// The data is stored.
		/// </summary>
		Stored = 0,
		
		/// <summary>
		/// The data is Deflated
		/// </summary>	
		Deflated = 8,
		
		/// <summary>
		/// Deflate64 - unsupported by #Zip
		/// </summary>
		Deflate64 = 9,
		
		/// <summary>
		/// The data is BZip2 compressed - unsupported by #Zip
		/// </summary>
		BZip2 = 12,
		
		/// <summary>
		/// WinZip special for AES encryption, now so far unsupported by #Zip
		/// </summary>
		WinZipAES = 99
	}
	
	/// <summary>
	/// Determines whether entries use Zip64 extensions.
	/// </summary>
	public enum UseZip64 {
		/// <summary>
		/// Zip64 will not be forced on entries during processing.
		/// </summary>
		Off,
		/// <summary>
		/// Zip64 should always be used.
		/// </summary>
		On,
		/// <summary>
		/// #Zip will use Zip64 only if it is required
		/// </summary>
		Dynamic,
	}
}
