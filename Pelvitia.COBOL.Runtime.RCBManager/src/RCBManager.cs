/*
 * Keeps one RCB per thread: the setter wraps each value in a new holder in a thread-static field,
 * and the getter returns null until that thread sets one.
 */
using System;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
	public sealed class RCBManager : IComRCBManager
	{
		private class RCBHolder
		{
			public RCB rcbsave;

			public RCBHolder(RCB rcb)
			{
				rcbsave = rcb;
			}

			~RCBHolder()
			{
				rcbsave = null;
			}
		}

		[ThreadStatic]
		private static RCBHolder currentRCB;

		public RCB CurrentRCB
		{
			get
			{
				if (currentRCB == null)
				{
					return null;
				}
				return currentRCB.rcbsave;
			}
			set
			{
				// Setting null still stores a holder, so the getter later returns null from the
				// holder.
				currentRCB = new RCBHolder(value);
			}
		}
	}
}
