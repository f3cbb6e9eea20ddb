using System;
using System.Windows.Forms;

namespace Licensing
{
	/// <summary>
	/// The licensed program's session, as the wrappers of ActivationLicenseProvider call it.
	/// </summary>
	internal interface IHostSession
	{
		void ApplyRecord(RecordData record);
		void ReplaceRecord(RecordData record);
		HostInfo GetHostInfo();
		RecordData GetHostPayload();
		void SetHostFlagA(bool value);
		void SetHostFlagB(bool value);
		void SetHostCountA(int value);
		void SetHostCountB(int value);
		void SetHostEnabledA(bool value);
		void SetHostTime(DateTime value);
		void SetHostStateA(bool value);
		void SetHostIndex(int value);
		void SetHostOffset(int value);
		void SetHostEnabledB(bool value);
		void SetHostLevel(int value);
		void SetHostBlock(int value);
		void SetHostActive(bool value);
		void SetHostSize(int value);
		void SetHostVisible(bool value);
		void SetHostPosition(int value);
		string GetHostText();
		void SetHostFlagC(bool value);
		void SetHostName(string value);
		void SetHostTitle(string value);
		void SetHostFlagD(bool value);
		void SetHostFlagE(bool value);
		void SetHostFlagF(bool value);
		void SetHostFlagG(bool value);
		void SetHostFlagH(bool value);
		void SetHostFlagI(bool value);
		void SetHostFlagJ(bool value);
		void SetHostMode(int value);
		void SetHostFlagK(bool value);
	}

	/// <summary>
	/// The state of the licensed program: Expired once an evaluation lock has run out.
	/// </summary>
	internal enum RecordData
	{
		Valid,
		Expired
	}

	/// <summary>
	/// Embedded when the program was started from unmanaged code, else Standalone.
	/// </summary>
	internal enum HostInfo
	{
		Embedded,
		Standalone
	}

	/// <summary>
	/// The licence state of the running program, one instance for the process.
	/// </summary>
	internal class HostContext : IHostSession
	{
		/// <summary>
		/// Created once when the class is first used; Current always returns this instance, so
		/// every caller in the process reads and writes the same state.
		/// </summary>
		private static HostContext current = new HostContext();

		/// <summary>
		/// Starts as Valid, the enum's first value, until a lock or a test sets it.
		/// </summary>
		private RecordData recordData;

		private int usedDays;

		private int runCount;

		private bool flagA, flagB, flagC, flagD, flagE, flagF, flagG, flagH, flagI, flagJ, flagK;

		private bool enabledA, enabledB, stateA, active, visible;

		private int countA, countB, index, offset, level, block, size, position, mode;

		private DateTime time;

		private string name, title;

		internal static HostContext Current()
		{
			return current;
		}

		internal void SetRecordData(RecordData value)
		{
			recordData = value;
		}

		public HostInfo GetHostInfo()
		{
			// A null entry assembly counts as Embedded; any other value counts as Standalone.
			if (ActivationLicenseProvider.GetEntryAssembly() == null)
				return HostInfo.Embedded;
			return HostInfo.Standalone;
		}

		internal IntPtr GetHostHandle()
		{
			return ActivationLicenseProvider.GetMainWindowHandle(ActivationLicenseProvider.GetCurrentProcess());
		}

		internal void DisableHost(IntPtr handle)
		{
			// Passing false turns off input to the window instead of closing it; CloseHost is the
			// separate step that closes it.
			ActivationLicenseProvider.EnableWindow(handle, false);
		}

		/// <summary>
		/// Closes the form that owns the handle, on the form's own thread.
		/// </summary>
		internal void CloseHost(IntPtr handle)
		{
			// FromHandle gives null for a handle that no control of this process owns, and the as
			// cast gives null for a control that is not a Form; either way nothing is closed.
			Form form = Control.FromHandle(handle) as Form;
			if (form != null)
			{
				// BeginInvoke queues Close on the form's own thread and returns at once, so a
				// caller on another thread never touches the form directly and never waits for it.
				form.BeginInvoke(new MethodInvoker(form.Close));
			}
		}

		internal void SetUsedDays(int value)
		{
			usedDays = value;
		}

		internal void SetRunCount(int value)
		{
			runCount = value;
		}

		/// <summary>
		/// ApplyRecord and ReplaceRecord both just set the state, so the earlier value is always
		/// overwritten, never merged.
		/// </summary>
		public void ApplyRecord(RecordData record)
		{
			SetRecordData(record);
		}

		public void ReplaceRecord(RecordData record)
		{
			SetRecordData(record);
		}

		/// <summary>
		/// Returns the state last set; Expired marks a lock that has run out.
		/// </summary>
		public RecordData GetHostPayload()
		{
			return recordData;
		}

		public void SetHostFlagA(bool value)
		{
			flagA = value;
		}

		public void SetHostFlagB(bool value)
		{
			flagB = value;
		}

		public void SetHostCountA(int value)
		{
			countA = value;
		}

		public void SetHostCountB(int value)
		{
			countB = value;
		}

		public void SetHostEnabledA(bool value)
		{
			enabledA = value;
		}

		public void SetHostTime(DateTime value)
		{
			time = value;
		}

		public void SetHostStateA(bool value)
		{
			stateA = value;
		}

		public void SetHostIndex(int value)
		{
			index = value;
		}

		public void SetHostOffset(int value)
		{
			offset = value;
		}

		public void SetHostEnabledB(bool value)
		{
			enabledB = value;
		}

		public void SetHostLevel(int value)
		{
			level = value;
		}

		public void SetHostBlock(int value)
		{
			block = value;
		}

		public void SetHostActive(bool value)
		{
			active = value;
		}

		public void SetHostSize(int value)
		{
			size = value;
		}

		public void SetHostVisible(bool value)
		{
			visible = value;
		}

		public void SetHostPosition(int value)
		{
			position = value;
		}

		/// <summary>
		/// Returns the value stored by SetHostName, not the one stored by SetHostTitle.
		/// </summary>
		public string GetHostText()
		{
			return name;
		}

		public void SetHostFlagC(bool value)
		{
			flagC = value;
		}

		public void SetHostName(string value)
		{
			name = value;
		}

		public void SetHostTitle(string value)
		{
			title = value;
		}

		public void SetHostFlagD(bool value)
		{
			flagD = value;
		}

		public void SetHostFlagE(bool value)
		{
			flagE = value;
		}

		public void SetHostFlagF(bool value)
		{
			flagF = value;
		}

		public void SetHostFlagG(bool value)
		{
			flagG = value;
		}

		public void SetHostFlagH(bool value)
		{
			flagH = value;
		}

		public void SetHostFlagI(bool value)
		{
			flagI = value;
		}

		public void SetHostFlagJ(bool value)
		{
			flagJ = value;
		}

		public void SetHostMode(int value)
		{
			mode = value;
		}

		public void SetHostFlagK(bool value)
		{
			flagK = value;
		}
	}
}
