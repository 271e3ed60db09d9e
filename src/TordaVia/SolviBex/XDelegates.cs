/*
 * Declares two callback delegate types: one taking a Texture, one with no arguments.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

namespace TordaVia.SolviBex {
    public delegate void xDelegateUpdateDownloadImage(Texture texture);
	public delegate void xDelegateUpdateGPSLocation();
}
