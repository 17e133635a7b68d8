/*
 * Serializable data holding a reference orthographic size and pixels-per-unit value.
 */
using System;

namespace Complete
{
	[Serializable]
	public class PerfectOverride
	{
		public int referenceOrthographicSize;
		public float referencePixelsPerUnit;
	}
}
