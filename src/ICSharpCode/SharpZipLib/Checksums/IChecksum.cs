namespace ICSharpCode.SharpZipLib.Checksums
{
	/// <summary>
	/// Interface to compute a data checksum.
	/// </summary>
	public interface IChecksum 
	{
		/// <summary>
		/// Resets the data checksum as if no update was ever called.
		/// </summary>
		void Reset();
		
		/// <summary>
		/// Returns the data checksum computed so far.
		/// </summary>
		long Value {
			// Read-only and computed so far: reading it does not restart the sum, so later Update
			// calls keep extending it until Reset.
			get;
		}
		
		/// <summary>
		/// Adds the byte array to the data checksum.
		/// </summary>
		/// <param name = "buffer">
		/// The buffer which contains the data
		/// </param>
		/// <param name = "offset">
		/// The offset in the buffer where the data starts
		/// </param>
		/// <param name = "count">
		/// The number of data bytes to update the CRC with.
		/// </param>
		void Update(byte [] buffer, int offset, int count);
	}
}
