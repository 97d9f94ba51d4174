/*
 * Changes the process-wide window message filter through ChangeWindowMessageFilter on Vista or
 * newer, and records each ID whose change succeeded so Reset can undo it. An ID sits in at most
 * one of the two sets. Failed calls, and older systems, leave the sets untouched.
 */
using System.Collections.Generic;
using Melbeno.PInvoke;
using Melbeno.Utils;

namespace Melbeno.UACHelper
{
	public sealed class GlobalUIMessagePrivilegeFilter
	{
		private HashSet<uint> _allowsList = new HashSet<uint>();
		private HashSet<uint> _disAllowList = new HashSet<uint>();

		public void AllowMessages(uint[] allowMessageIDs)
		{
			if (WindowsVersion.IsWinVistaOrNewer)
			{
				foreach (var msgID in allowMessageIDs)
				{
					bool isSuccess = Win32.ChangeWindowMessageFilter(msgID, Win32.ChangeWindowMessageFilterOption.MSGFLT_ALLOW);
					if (isSuccess)
					{
						AddAllowMsgID(msgID);
					}
				}
			}
		}

		public void DisallowMessages(uint[] forbiddenMessageIDs)
		{
			if (WindowsVersion.IsWinVistaOrNewer)
			{
				foreach (var msgID in forbiddenMessageIDs)
				{
					bool isSuccess = Win32.ChangeWindowMessageFilter(msgID, Win32.ChangeWindowMessageFilterOption.MSGFLT_REMOVE);
					if (isSuccess)
					{
						RemoveAllowMsgID(msgID);
					}
				}
			}
		}

		public void Reset()
		{
			if (WindowsVersion.IsWinVistaOrNewer)
			{
				// Return values are ignored here, so the sets are cleared even if a reversal
				// fails.
				foreach (uint msgID in _allowsList)
				{
					Win32.ChangeWindowMessageFilter(msgID, Win32.ChangeWindowMessageFilterOption.MSGFLT_REMOVE);
				}
				_allowsList.Clear();

				foreach (uint msgID in _disAllowList)
				{
					Win32.ChangeWindowMessageFilter(msgID, Win32.ChangeWindowMessageFilterOption.MSGFLT_ALLOW);
				}
				_disAllowList.Clear();
			}
		}


		private void AddAllowMsgID(uint msgID)
		{
			_allowsList.Add(msgID);
			_disAllowList.Remove(msgID);
		}

		private void RemoveAllowMsgID(uint msgID)
		{
			_allowsList.Remove(msgID);
			_disAllowList.Add(msgID);
		}
	}
}
