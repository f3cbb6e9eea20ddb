using System;
using System.Windows.Forms;

namespace g
{
	/// <summary>
	/// The licensed program's session, as the wrappers of ActivationLicenseProvider call it.
	/// </summary>
	internal interface IHostSession
	{
		void Gcg86RQD7(Licensing.RecordData record);
		void xnIycx5rq(Licensing.RecordData record);
		Licensing.HostInfo mpHHxeFBT();
		Licensing.RecordData ZySNqbEhI();
		void XDTNusUJmo(bool value);
		void JEX9Qwnxp(bool value);
		void gbnJs8lfl(int value);
		void XSuvL62mM(int value);
		void RbXmeCVXB(bool value);
		void ev2itTR6Z(DateTime value);
		void ln(bool value);
		void aGWrAmStN(int value);
		void ufqDv9LlY(int value);
		void F2wc1Xf5K(bool value);
		void lq(int value);
		void L0HVOuH9B(int value);
		void lr(bool value);
		void GeYSUMeRX(int value);
		void Hn2pGVim3(bool value);
		void sYEqi0A8u(int value);
		string busNQf8FDo();
		void qE5QmZQZj(bool value);
		void hhfFXv8B3(string value);
		void wnvNZaVlrG(string value);
		void lu(bool value);
		void KhNNU7xXOx(bool value);
		void VRpNtOm2K8(bool value);
		void MFvN3ZwFnU(bool value);
		void trGNT2xN62(bool value);
		void rOeNdK0IeK(bool value);
		void DSWNI9mpVB(bool value);
		void GytNjwQ7Dr(int value);
		void Zh0Nn4r7Mm(bool value);
	}
}

namespace Licensing
{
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
	internal class HostContext : g.IHostSession
	{
		private static HostContext current = new HostContext();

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

		internal HostInfo GetHostInfo()
		{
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
			ActivationLicenseProvider.EnableWindow(handle, false);
		}

		/// <summary>
		/// Closes the form that owns the handle, on the form's own thread.
		/// </summary>
		internal void CloseHost(IntPtr handle)
		{
			Form form = Control.FromHandle(handle) as Form;
			if (form != null)
			{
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

		public void Gcg86RQD7(RecordData record)
		{
			SetRecordData(record);
		}

		public void xnIycx5rq(RecordData record)
		{
			SetRecordData(record);
		}

		public HostInfo mpHHxeFBT()
		{
			return GetHostInfo();
		}

		public RecordData ZySNqbEhI()
		{
			return recordData;
		}

		public void XDTNusUJmo(bool value)
		{
			flagA = value;
		}

		public void JEX9Qwnxp(bool value)
		{
			flagB = value;
		}

		public void gbnJs8lfl(int value)
		{
			countA = value;
		}

		public void XSuvL62mM(int value)
		{
			countB = value;
		}

		public void RbXmeCVXB(bool value)
		{
			enabledA = value;
		}

		public void ev2itTR6Z(DateTime value)
		{
			time = value;
		}

		public void ln(bool value)
		{
			stateA = value;
		}

		public void aGWrAmStN(int value)
		{
			index = value;
		}

		public void ufqDv9LlY(int value)
		{
			offset = value;
		}

		public void F2wc1Xf5K(bool value)
		{
			enabledB = value;
		}

		public void lq(int value)
		{
			level = value;
		}

		public void L0HVOuH9B(int value)
		{
			block = value;
		}

		public void lr(bool value)
		{
			active = value;
		}

		public void GeYSUMeRX(int value)
		{
			size = value;
		}

		public void Hn2pGVim3(bool value)
		{
			visible = value;
		}

		public void sYEqi0A8u(int value)
		{
			position = value;
		}

		public string busNQf8FDo()
		{
			return name;
		}

		public void qE5QmZQZj(bool value)
		{
			flagC = value;
		}

		public void hhfFXv8B3(string value)
		{
			name = value;
		}

		public void wnvNZaVlrG(string value)
		{
			title = value;
		}

		public void lu(bool value)
		{
			flagD = value;
		}

		public void KhNNU7xXOx(bool value)
		{
			flagE = value;
		}

		public void VRpNtOm2K8(bool value)
		{
			flagF = value;
		}

		public void MFvN3ZwFnU(bool value)
		{
			flagG = value;
		}

		public void trGNT2xN62(bool value)
		{
			flagH = value;
		}

		public void rOeNdK0IeK(bool value)
		{
			flagI = value;
		}

		public void DSWNI9mpVB(bool value)
		{
			flagJ = value;
		}

		public void GytNjwQ7Dr(int value)
		{
			mode = value;
		}

		public void Zh0Nn4r7Mm(bool value)
		{
			flagK = value;
		}
	}
}
