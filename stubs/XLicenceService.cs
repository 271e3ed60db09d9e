// Stand-in for the maker's licence service, which can't be had here: it confirms no serial.
namespace TordaVia.SolviBex {
	public static class XLicenceService {
		public static bool Confirm(string serial) {
			return false;
		}
	}
}
