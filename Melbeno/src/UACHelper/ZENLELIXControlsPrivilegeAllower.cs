/*
 * Collects the message IDs listed in its enum and asks the window message filter to allow all of
 * them in one call. Reset undoes those changes through the same filter instance.
 */
using System.Linq;
using Melbeno.Utils;

namespace Melbeno.UACHelper
{
	public sealed class ZENLELIXControlsPrivilegeAllower
	{
		private const uint DTM_FIRST = 0x1000;
		private const uint WM_USER = 0x400;

		/// <summary>
		/// The uint base type lets Enum.GetValues be cast straight to uint. Derived IDs add
		/// offsets, for example TBM_SETPOS is 0x400 + 5 = 0x405.
		/// </summary>
		enum ZENLELIXControlsXPUsedMsgID : uint
		{
			WM_SETTEXT = 0x000C,

			BM_SETCHECK = 0x00F1,
			WM_KILLFOCUS = 0x0008,

			DTM_GETMONTHCAL = (DTM_FIRST + 8),
			DTM_SETRANGE = (DTM_FIRST + 4),
			DTM_SETFORMAT = (DTM_FIRST + 5),

			DTM_SETSYSTEMTIME = (DTM_FIRST + 2),
			DTM_GETSYSTEMTIME = (DTM_FIRST + 1),

			SBM_SETPOS = 0x00E0,
			SBM_GETPOS = 0x00E1,

			TBM_GETPOS = (WM_USER),
			TBM_SETTIPSIDE = (WM_USER + 31),
			TBM_SETPAGESIZE = (WM_USER + 21),
			TBM_SETRANGEMAX = (WM_USER + 8),
			TBM_SETRANGEMIN = (WM_USER + 7),
			TBM_SETSELSTART = (WM_USER + 11),
			TBM_SETSELEND = (WM_USER + 12),
			TBM_SETLINESIZE = (WM_USER + 23),
			TBM_SETTICFREQ = (WM_USER + 20),
			TBM_SETPOS = (WM_USER + 5),
			TBM_GETTOOLTIPS = (WM_USER + 30),

			TTM_ENUMTOOLS = (WM_USER + 14),
			TTM_UPDATETIPTEXT = (WM_USER + 12),


			UDM_GETPOS32 = WM_USER + 114,
			UDM_SETPOS32 = WM_USER + 113,
			UDM_SETRANGE32 = (WM_USER + 111),
			UDM_SETBUDDY = WM_USER + 105,
			UDM_SETACCEL = WM_USER + 107,
		}

		private GlobalUIMessagePrivilegeFilter _UACController = new GlobalUIMessagePrivilegeFilter();

		public void Allow()
		{
			uint[] allowMsgIDs = System.Enum.GetValues(typeof(ZENLELIXControlsXPUsedMsgID)).Cast<uint>().ToArray();
			_UACController.AllowMessages(allowMsgIDs);
		}

		public void Reset()
		{
			// Reverses only changes recorded by this instance's filter, since that filter keeps
			// its sets per instance.
			_UACController.Reset();
		}
	}
}
